/*
 * Localizes a CardBundle passed by ref, so the bundle may be replaced, and returns a bool.
 */
namespace TalreLin.School.Activities.CardLine.Card.Model
{
    public interface ICardBundleLocalizer
    {
        bool Localize(ref CardBundle cardBundle);
    }
}

/*
 * Loads a CardBundle from a resource string given by the caller.
 */
namespace TalreLin.School.Activities.CardLine.Card.Model
{
    public interface ICardBundleLoader
    {
        CardBundle Load(string resource);
    }
}

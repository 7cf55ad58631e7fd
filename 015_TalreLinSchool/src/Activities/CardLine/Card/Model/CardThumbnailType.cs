/*
 * Lists the thumbnail kinds a card can show: text, image, audio or custom.
 */
namespace TalreLin.School.Activities.CardLine.Card.Model
{
    public enum CardThumbnailType
    {
        Text, Image, Audio, Custom
    }
}

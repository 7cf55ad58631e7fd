/*
 * Lists the sticker kinds: sticker, collection, app and background.
 */
namespace TalreLin.School.Stickers
{
    public enum StickerType
    {
        Sticker,
        Collection,
        App,
        Background
    }
}

/*
 * Loads a Sticker from a resource string.
 */
namespace TalreLin.School.Stickers
{
    public interface IStickerLoader
    {
        Sticker LoadSticker(string stickerResource);
    }
}

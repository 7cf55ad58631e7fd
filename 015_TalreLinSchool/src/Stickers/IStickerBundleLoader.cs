/*
 * Loads a StickerBundle from a resource string.
 */
namespace TalreLin.School.Stickers
{
    public interface IStickerBundleLoader
    {
        StickerBundle LoadStickerBundle(string stickerBundleResource);
    }
}

/*
 * Creates a view for a sticker instance through a ref parameter, and destroys that view afterward.
 */
namespace TalreLin.School.Stickers.Views.Sticker
{
    public interface IStickerViewComponentManager
    {
        void CreateStickerView(StickerInstance sticker, ref StickerView stickerView);

        void DestroyStickerView(StickerInstance sticker, StickerView stickerView);
    }
}

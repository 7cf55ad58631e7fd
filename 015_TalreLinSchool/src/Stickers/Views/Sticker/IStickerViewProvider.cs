/*
 * Entity component that supplies the StickerView prefab.
 */
using VALROVIA.Entities;

namespace TalreLin.School.Stickers.Views.Sticker
{
    public interface IStickerViewProvider : IEntityComponent
    {
        StickerView StickerViewPrefab { get; }
    }
}

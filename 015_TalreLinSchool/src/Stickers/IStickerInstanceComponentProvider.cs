/*
 * Entity component that returns an enumerable of StickerInstanceComponent objects.
 */
using System.Collections.Generic;
using VALROVIA.Entities;

namespace TalreLin.School.Stickers
{
    public interface IStickerInstanceComponentProvider : IEntityComponent
    {
        IEnumerable<StickerInstanceComponent> GetStickerInstanceComponents();
    }
}

/*
 * Disposable controller that is initialized with a StickerManager.
 */
using System;

namespace TalreLin.School.Stickers
{
    public interface IStickerController : IDisposable
    {
        void Initialize(StickerManager manager);
    }
}

/*
 * Entity component that loads and unloads sticker resources.
 */
using VALROVIA.Entities;

namespace TalreLin.School.Stickers
{
    public interface IStickerResourceLoader : IEntityComponent
    {
        void LoadResources();
        void UnloadResources();
    }
}

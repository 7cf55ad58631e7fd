/*
 * Loads an icon sprite from the resource path in iconResource when LoadResources is called and
 * releases it in UnloadResources. Icon reads null before loading, when no asset exists at the
 * path, and after unloading. IconResource exposes the path itself.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace TalreLin.School.Stickers.Components
{
    public class StickerPuzzlePiece : StickerComponent, IStickerResourceLoader
    {
        [SerializeField]
        private string iconResource;

        public string IconResource => iconResource;

        private School.Utilities.ResourceAsset.SpriteResourceAsset icon;
        public Sprite Icon => icon ? icon.Asset : null;

        public void LoadResources()
        {
            icon = Resources.Load<School.Utilities.ResourceAsset.SpriteResourceAsset>(iconResource);
        }

        public void UnloadResources()
        {
            if (icon)
            {
                Resources.UnloadAsset(icon);
                icon.Unload();
                icon = null;
            }
        }
    }
}

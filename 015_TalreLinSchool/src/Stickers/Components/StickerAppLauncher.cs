/*
 * Holds a sticker's app settings from the inspector and loads its thumbnail sprite on demand.
 * AppThumnbnail returns null until LoadResources runs, and again after UnloadResources releases
 * the sprite.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Stickers.Components
{
    using Utilities.ResourceAsset;
    using VALROVIA.Entities;

    public class StickerAppLauncher : StickerComponent, IStickerResourceLoader, IEntityComponent
    {
        [SerializeField]
        private string appResource = null;
        
        [SerializeField]
        private bool appExternal = false;
        
        [SerializeField]
        private string appThumbnailResource = null;
        /// <summary>
        /// Null until LoadResources runs and after UnloadResources, so the getter below returns
        /// null in those cases instead of throwing.
        /// </summary>
        private SpriteResourceAsset appThumnbnail = null;
        public Sprite AppThumnbnail
        {
            get{ return appThumnbnail ? appThumnbnail.Asset : null; }
        }

        public string AppResource
        {
            get{ return appResource; }
        }

        public bool AppExternal
        {
            get{ return appExternal; }
        }

        public void LoadResources()
        {
            // Resources.Load returns null when no asset of that type exists at the path, which
            // leaves the thumbnail unset.
            appThumnbnail = Resources.Load<SpriteResourceAsset>(appThumbnailResource);
        }

        public void UnloadResources()
        {
            if(appThumnbnail)
            {
                Resources.UnloadAsset(appThumnbnail);
                appThumnbnail.Unload();
                appThumnbnail = null;
            }
        }
    }
}

/*
 * A sticker asset, made from the Unity asset menu, that holds a type, a list of tags and a
 * Resources path for its sprite. LoadResources and UnloadResources form a guarded pair: the
 * isLoaded flag turns a repeated call into a no-op. Each call also forwards to every attached
 * component that implements IStickerResourceLoader, so the sticker and those components load and
 * unload together.
 */
using TalreLin.School.Utilities.ResourceAsset;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Entities;

namespace TalreLin.School.Stickers
{    
    [CreateAssetMenu(fileName = "Sticker", menuName = "Sticker/Sticker", order = 0)]
    public class Sticker : ScriptableEntity<StickerComponent>, IStickerResourceLoader
    {
        public const string DefaultTag = "Sticker";

        [SerializeField]
        StickerType type;
        public StickerType Type
        {
            get { return type; }
        }


        [SerializeField]
        List<string> tags;
        public List<string> Tags
        {
            get
            {
                return tags;
            }
            set
            {
                tags = value;
            }
        }

        [SerializeField]
        private string spriteResource = null;

        private SpriteResourceAsset sprite = null;

        public Sprite Sprite
        {
            // Null until LoadResources has loaded the sprite wrapper, and null again after
            // UnloadResources.
            get { return sprite ? sprite.Asset : null; }
        }

        private bool isLoaded;
        
        public void LoadResources()
        {
            if(isLoaded)
                return;
            
            sprite = Resources.Load<SpriteResourceAsset>(spriteResource);

            foreach(var bonusComponent in GetComponents<IStickerResourceLoader>())
                bonusComponent.LoadResources();
            isLoaded = true;
        }

        public void UnloadResources()
        {
            if(!isLoaded)
                return;
            
            if(sprite)
            {
                // Releases the wrapper through Resources and lets it unload its own asset before
                // the reference is dropped.
                Resources.UnloadAsset(sprite);
                sprite.Unload();
                sprite = null;
            }

            foreach(var bonusComponent in GetComponents<IStickerResourceLoader>())
                bonusComponent.UnloadResources();
            
            isLoaded = false;
        }
    }
}

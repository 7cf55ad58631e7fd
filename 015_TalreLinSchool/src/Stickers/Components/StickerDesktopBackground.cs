/*
 * Loads a background thumbnail sprite from a resource path and gives each sticker instance an
 * Instance holding a list of desktop indexes. The thumbnail reads null until LoadResources finds
 * the asset, and again after UnloadResources. Two instances compare equal when their index lists
 * hold the same numbers in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Stickers.Components
{
    public class StickerDesktopBackground : StickerComponent, IStickerResourceLoader, IStickerInstanceComponentProvider
    {
        public const string DefaultTag = "Background";

        [SerializeField]
        private string backgroundThumbnailResource;

        private School.Utilities.ResourceAsset.SpriteResourceAsset backgroundThumbnail;
        public Sprite BackgroundThumbnail => backgroundThumbnail ? backgroundThumbnail.Asset : null;

        public void LoadResources()
        {
            backgroundThumbnail = Resources.Load<School.Utilities.ResourceAsset.SpriteResourceAsset>(backgroundThumbnailResource);
        }

        public void UnloadResources()
        {
            // Released through Resources.UnloadAsset and the asset's own Unload, then set to null,
            // so a second call does nothing.
            if (backgroundThumbnail)
            {
                Resources.UnloadAsset(backgroundThumbnail);
                backgroundThumbnail.Unload();
                backgroundThumbnail = null;
            }
        }

        public IEnumerable<StickerInstanceComponent> GetStickerInstanceComponents()
        {
            // Yields one new Instance per call, each starting with an empty index list.
            yield return new Instance();
        }

        [Serializable]
        public class Instance : StickerInstanceComponent, IEquatable<Instance>
        {
            [SerializeField]
            private List<int> desktopIndexes;

            /// <summary>
            /// Creates the list on first access, so a null serialized field reads as empty.
            /// </summary>
            [JsonIgnore]
            public List<int> DesktopIndexes => desktopIndexes ?? (desktopIndexes = new List<int>());

            #region Equality members

            public bool Equals(Instance other)
            {
                if (ReferenceEquals(null, other)) return false;
                if (ReferenceEquals(this, other)) return true;
                // Order matters here: [1, 2] and [2, 1] are not equal.
                return DesktopIndexes.SequenceEqual(other.DesktopIndexes);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != this.GetType()) return false;
                return Equals((Instance)obj);
            }

            public override int GetHashCode() => DesktopIndexes.GetHashCode();

            /// <summary>
            /// True for any non-null instance, so an Instance can be tested directly in an if
            /// statement.
            /// </summary>
            public static implicit operator bool(Instance me) => me != null;

            #endregion
        }
    }
}

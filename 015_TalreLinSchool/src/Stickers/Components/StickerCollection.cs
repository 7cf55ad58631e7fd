/*
 * Stores a list of stickers, each paired with a 2D position, and two sprites referenced by
 * resource path. Add, SetPosition and Remove look a sticker up in that list and throw
 * ArgumentException when it is already present or missing, so these calls keep each sticker at
 * most once. LoadResources and UnloadResources load and release the sprites, and the sprite
 * properties read null before loading or after unloading. GetStickerInstanceComponents supplies a
 * fresh Instance holding a per-instance completion flag.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Stickers.Components
{
    /*
     * A definition of a collection of stickers that belong together.
     */
    public class StickerCollection : StickerComponent, IStickerResourceLoader, IStickerInstanceComponentProvider
    {
        [SerializeField]
        private bool autoSpan;

        [SerializeField]
        private List<Item> items;

        /// <summary>
        /// Resource paths of the two sprites loaded by LoadResources.
        /// </summary>
        [SerializeField]
        private string collectionOpenResource;

        [SerializeField]
        private string collectionExpandedResource;

        private School.Utilities.ResourceAsset.SpriteResourceAsset collectionOpenSprite;
        /// <summary>
        /// Unity's object truthiness check makes this null until LoadResources finds an asset at
        /// the path.
        /// </summary>
        public Sprite CollectionOpenSprite => collectionOpenSprite ? collectionOpenSprite.Asset : null;

        private School.Utilities.ResourceAsset.SpriteResourceAsset collectionExpandedSprite;
        public Sprite CollectionExpandedSprite => collectionExpandedSprite ? collectionExpandedSprite.Asset : null;

        public bool AutoSpan => autoSpan;

        /// <summary>
        /// A null serialized list is replaced by an empty one on first access, so Items never
        /// returns null.
        /// </summary>
        public List<Item> Items => items ?? (items = new List<Item>());

        public void LoadResources()
        {
            collectionOpenSprite = Resources.Load<School.Utilities.ResourceAsset.SpriteResourceAsset>(collectionOpenResource);
            collectionExpandedSprite = Resources.Load<School.Utilities.ResourceAsset.SpriteResourceAsset>(collectionExpandedResource);
        }

        public void UnloadResources()
        {
            // Each sprite is released through Resources.UnloadAsset and its own Unload, then set
            // to null, so the properties read null and a second call does nothing.
            if (collectionOpenSprite)
            {
                Resources.UnloadAsset(collectionOpenSprite);
                collectionOpenSprite.Unload();
                collectionOpenSprite = null;
            }

            if (collectionExpandedSprite)
            {
                Resources.UnloadAsset(collectionExpandedSprite);
                collectionExpandedSprite.Unload();
                collectionExpandedSprite = null;
            }
        }

        public void Add(Sticker sticker, Vector2 position)
        {
            if (Contains(sticker)) throw new ArgumentException("Sticker " + sticker.name + " is already in the collection");

            Items.Add(new Item() { sticker = sticker, position = position });
        }

        /// <summary>
        /// Item is a class, so writing position on the found entry changes the stored item in
        /// place.
        /// </summary>
        public void SetPosition(Sticker sticker, Vector2 position)
        {
            if (GetItem(sticker) is Item item)
            {
                item.position = position;
            }
            else
            {
                throw new ArgumentException("Sticker " + sticker.name + " is not contained");
            }
        }

        public bool Contains(Sticker sticker) => GetItem(sticker) != null;

        public void Remove(Sticker sticker)
        {
            if (!Contains(sticker)) throw new ArgumentException("Sticker " + sticker.name + " is not in the collection");

            // RemoveAll removes every entry holding this sticker.
            Items.RemoveAll(item => item.sticker == sticker);
        }

        public void Clear()
        {
            Items.Clear();
        }

        /// <summary>
        /// Find returns null when no item matches, which Contains turns into false.
        /// </summary>
        private Item GetItem(Sticker sticker) => Items.Find(item => item.sticker == sticker);

        /// <summary>
        /// Yields one new Instance per call, so no two callers share instance state.
        /// </summary>
        public IEnumerable<StickerInstanceComponent> GetStickerInstanceComponents()
        {
            yield return new Instance();
        }

        [Serializable]
        public class Instance : StickerInstanceComponent, IEquatable<Instance>
        {
            [SerializeField]
            private bool complete;

            /// <summary>
            /// JsonIgnore keeps Newtonsoft from writing this property; the private field carries
            /// Unity serialization.
            /// </summary>
            [JsonIgnore]
            public bool Complete { get => complete; set => complete = value; }

            public bool Equals(Instance other)
            {
                if (ReferenceEquals(null, other)) return false;
                if (ReferenceEquals(this, other)) return true;
                // Two instances are equal when their completion flags match.
                return complete == other.complete;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((Instance)obj);
            }

            public override int GetHashCode() => complete.GetHashCode();

            /// <summary>
            /// Lets an Instance be tested directly in an if statement; the result is true when the
            /// reference is not null.
            /// </summary>
            public static implicit operator bool(Instance me) => me != null;
        }

        [Serializable]
        public class Item
        {
            public Sticker sticker;
            public Vector2 position;

            public static implicit operator bool(Item me) => me != null;
        }
    }
}

/*
 * Keeps a label image in a form both Unity and Json.NET can serialize: the live Texture2D is
 * ignored, and an int array made from it is stored instead, along with its size and a color index.
 * Conversion is lazy in both directions. The Texture getter decodes the array after a
 * deserialization, or creates a white texture when none exists, and the setter marks a new texture
 * for encoding. The hooks of both serializers encode before writing and only flag a decode after
 * reading. Equality and hashing compare the stored array, not the live texture, so they reflect
 * the image as of its last encoding.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

// -------------------------------------
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
    // -------------------------------------------------------------
    [Serializable]
    public class StatLabel : ISerializationCallbackReceiver, IEquatable<StatLabel>
    {   // label contains: a texture, a color index
        [JsonIgnore] private Texture2D texture;
        [SerializeField] private int[] encodedTexture;
        /// <summary>
        /// The 50 by 50 default only sizes a texture the getter creates; the setter replaces it
        /// with the assigned texture's size.
        /// </summary>
        [SerializeField] private Vector2Int size = new Vector2Int(50, 50);
        [SerializeField] public int idxColor;
        [JsonIgnore] private bool needsEncoding;
        [JsonIgnore] private bool needsDecoding;

        //---------------------------------------------------
        [JsonIgnore]
        public Texture2D Texture
        {
            get
            {
                // Taken before the next line assigns, so a first read with no pending data gets a
                // texture filled white.
                bool needsCreation = !texture;
                texture = texture ?? new Texture2D(size.x, size.y);
                if (needsDecoding)
                {
                    needsDecoding = false;
                    // An empty array leaves the new texture as created, neither filled nor marked
                    // for encoding.
                    if (encodedTexture.Length > 0)
                    {
                        texture.LoadImage(encodedTexture, default(Color));
                    }
                }
                else if (needsCreation)
                {
                    texture.Fill(Color.white);
                    // Marks the white texture so the next serialization stores it.
                    needsEncoding = true;
                }
                return texture;
            }
            set
            {
                texture = value;
                size.x = texture.width;
                size.y = texture.height;
                needsEncoding = true;
                // Clearing this keeps a pending decode from overwriting the texture just assigned.
                needsDecoding = false;
            }
        }

        //---------------------------------------------------
        private void EncodeTexture()
        {
            var encoded = texture.ToBitArray(125);
            var length = encoded.GetArrayLength();
            // The existing array is reused when its length already matches.
            encodedTexture = (encodedTexture == null || encodedTexture.Length != length) ? new int[length] : encodedTexture;
            encoded.CopyTo(encodedTexture, 0);
        }

        //---------------------------------------------------
        private void TryEncodeTexture()
        {
            if (needsEncoding && texture)
            {
                needsEncoding = false;
                EncodeTexture();
            }
        }

        //---------------------------------------------------
        public void OnBeforeSerialize() { TryEncodeTexture(); }
        /// <summary>
        /// Decoding waits until the next Texture read.
        /// </summary>
        public void OnAfterDeserialize() { needsDecoding = true; }

        //---------------------------------------------------
        [OnSerializing]
        internal void OnBeforeSerialize(System.Runtime.Serialization.StreamingContext context)
        {
            // Json.NET reaches the same encode and decode-flag logic through these attribute
            // hooks.
            OnBeforeSerialize();
        }

        [OnDeserialized]
        internal void OnAfterSerialize(System.Runtime.Serialization.StreamingContext context)
        {
            OnAfterDeserialize();
        }

        //---------------------------------------------------
        /// <summary>
        ///     Returns a copy of this label's texture recolored with the given color.
        /// </summary>
        public Texture2D GetColoredCopy(Color color)
        {
            // Reading Texture first runs any pending decode or white fill, and TryEncodeTexture
            // then writes that into encodedTexture, so the copy loads current data tinted with the
            // given color.
            var copy = new Texture2D(Texture.width, Texture.height);
            TryEncodeTexture();
            if (encodedTexture != null)
            {
                copy.LoadImage(encodedTexture, color);
            }
            return copy;
        }

        //---------------------------------------------------
        #region Equality
        public bool Equals(StatLabel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Both arrays null, or the same array, count as equal; if only one is null the labels
            // differ.
            bool sameTexture = encodedTexture == other.encodedTexture
                || (encodedTexture != null && other.encodedTexture != null && encodedTexture.SequenceEqual(other.encodedTexture));
            return size.Equals(other.size) && sameTexture && idxColor == other.idxColor;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((StatLabel) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = size.GetHashCode();
                // Array contents fold into the hash from 17 with factor 31, matching the
                // SequenceEqual check in Equals; unchecked lets the products wrap.
                hashCode = (hashCode * 397) ^ (encodedTexture != null ? encodedTexture.Aggregate(17, (h, v) => (h * 31) + v) : 0);
                hashCode = (hashCode * 397) ^ idxColor;
                return hashCode;
            }
        }
        #endregion
    }
}

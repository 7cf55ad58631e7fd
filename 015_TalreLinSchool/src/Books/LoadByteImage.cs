/*
 * Builds Texture2D and Sprite objects from image bytes or from a file path. Texture2D.LoadImage
 * decodes the bytes, and the sprite covers the whole texture with a centred pivot. Every call
 * allocates a new texture that the caller owns and must destroy.
 */
using System.IO;
using UnityEngine;

namespace TalreLin.School.Books
{
    /// <summary>
    /// A helper to load a texture from a local filesystem
    /// </summary>
    public static class LoadByteImage
    {
        public static Sprite LoadToNewSprite(string _filePath, float _pixelsPerUnit = 100.0f)
        {
            var texture = LoadToNewTexture(_filePath);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), _pixelsPerUnit);
        }

        public static Sprite LoadToNewSprite(byte[] _data, float _pixelsPerUnit = 100.0f)
        {
            var texture = LoadToNewTexture(_data);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), _pixelsPerUnit);
        }

        public static Texture2D LoadToNewTexture(string _filePath)
        {
            if (!File.Exists(_filePath))
            {
                throw new FileNotFoundException(_filePath + ": not found!");
            }
            return LoadToNewTexture(File.ReadAllBytes(_filePath));
        }

        public static Texture2D LoadToNewTexture(byte[] _data)
        {
            // The 2×2 size is only a starting point, since LoadImage resizes the texture to the
            // decoded image. LoadImage returns false for data it cannot decode, and that becomes a
            // FileLoadException.
            var tex = new Texture2D(2, 2);
            var worked = tex.LoadImage(_data);

            if (!worked)
                throw new FileLoadException("Unable to convert to image!");

            return tex;
        }
    }
}

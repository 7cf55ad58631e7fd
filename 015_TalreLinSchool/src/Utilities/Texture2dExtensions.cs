using System;
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public static class Texture2DExtensions
    {
        /// <summary>
        /// Loads an image from texture. If BitArray contains true bits it will load white values. If it
        /// contains false bits, it will load "color" values.
        /// </summary>
        /// <param name="texture">Target texture</param>
        /// <param name="bitArray">Image data</param>
        /// <param name="color">Specific color to be loaded for false values</param>
        public static void LoadImage(this Texture2D texture, BitArray bitArray, Color color = default(Color))
        {
            // Checks that the bit array needs the same number of 32-bit words as there are pixels,
            // so sizes match to word granularity.
            if (bitArray == null ||
                bitArray.GetArrayLength() != (texture.width * texture.height).GetArrayLength(32))
            {
                throw new ArgumentException(
                    $"Texture size {texture.width}x{texture.height}={texture.width * texture.height} and bit array size {bitArray.Length} are incompatible "
                );
            }
            // The default colour (all zero) is swapped for black, so transparent black cannot be
            // asked for.
            color = color == default(Color)
                ? Color.black : color;

            // One colour per pixel; SetPixels needs this to cover the full texture.
            var colorArray = new Color[texture.width * texture.height];
            for (int i = 0; i < colorArray.Length; i++)
            {
                colorArray[i] = bitArray[i] ? Color.white : color;
            }
            texture.SetPixels(colorArray);
            texture.Apply();
        }

        /// <summary>
        /// Loads an image from texture. If the int[] contains true values it will load white values. If it
        /// contains false values, it will load "color" values.
        /// </summary>
        /// <param name="texture">Target texture</param>
        /// <param name="bitArray">Image data</param>
        /// <param name="color">Specific color to be loaded for false values</param>
        public static void LoadImage(this Texture2D texture, int[] bitArray, Color color = default(Color))
        {
            // Each int gives 32 bits, lowest bit first, through the BitArray(int[]) constructor.
            texture.LoadImage(new BitArray(bitArray), color);
        }

        /// <summary>
        /// Converts a texture to a BitArray
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="threshold">The pixel value over which we should treat pixels as "true"</param>
        /// <returns></returns>
        public static BitArray ToBitArray(this Texture2D texture, int threshold = 125)
        {
            // Only the red channel is tested; a pixel becomes true when red is above the
            // threshold, on a 0–255 scale.
            Color32[] colorArray = texture.GetPixels32();
            BitArray array = new BitArray(colorArray.Length);
            for (int i = 0; i < colorArray.Length; i++)
            {
                array[i] = colorArray[i].r > threshold;
            }
            return array;
        }


        /// <summary>
        /// Reads the pixels only to get the array size, then overwrites each one and uploads to the
        /// GPU.
        /// </summary>
        public static void Fill(this Texture2D texture, Color color)
        {
            var pixels = texture.GetPixels();
            var l = pixels.Length;
            for (int i = 0; i < l; i++)
            {
                pixels[i] = color;
            }
            
            texture.SetPixels(pixels);
            texture.Apply();
        }
    }
}

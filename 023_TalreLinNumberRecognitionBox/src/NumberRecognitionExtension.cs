/*
 * Crops a captured image to the bounding box of its non-background pixels and centres that crop in
 * a square padded with `borderSpace` on each side. It then passes the square to
 * `TextureScaler.Bilinear` with the requested output size. The int overload forwards a square size
 * to the `Vector2` version.
 */
using TalreLin.ScreenShoter;
using UnityEngine;

namespace TalreLin.NumberRecognitionBox
{
    public static class NumberRecognitionExtension
    {
        public static Texture2D AdjustTexture(this Texture2D inputTex, Color bgColor, int outputSize, int borderSpace = 5)
        {
            return AdjustTexture(inputTex, bgColor, new Vector2(outputSize, outputSize), borderSpace);
        }
        
        public static Texture2D AdjustTexture(this Texture2D inputTex, Color bgColor, Vector2 outputSize, int borderSpace = 5)
        {
            // Pivots start at the opposite extremes, so the first non-background pixel sets all
            // four.
            var leftPivot = inputTex.width;
            var bottomPivot = inputTex.height;

            var rightPivot = 0;
            var topPivot = 0;
            for (var i = 0; i < inputTex.width; i++)
            {
                for (var j = 0; j < inputTex.height; j++)
                {
                    // Uses exact `Color` inequality, so any pixel that differs from `bgColor`
                    // widens the box.
                    if (inputTex.GetPixel(i, j) != bgColor)
                    {
                        if (leftPivot > i) leftPivot = i;
                        if (bottomPivot > j) bottomPivot = j;

                        if (rightPivot < i) rightPivot = i;
                        if (topPivot < j) topPivot = j;
                    }
                }
            }

            // Null when the marked pixels don't span at least two columns and two rows, including
            // when there are none.
            if (rightPivot <= leftPivot || topPivot <= bottomPivot)
            {
                return null;
            }

            var origin = new Color[rightPivot - leftPivot, topPivot - bottomPivot];
            var width = origin.GetLength(0);
            var height = origin.GetLength(1);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    origin[i, j] = inputTex.GetPixel(i + leftPivot, j + bottomPivot);
                }
            }

            // The longer side plus padding on both sides; e.g. a 40×100 crop with `borderSpace` 8
            // gives a 116 square, with the crop placed at x = 38, y = 8.
            var squareSize = (width > height ? width : height) + borderSpace * 2;
            var x = (squareSize - width) / 2;
            var y = (squareSize - height) / 2;
            var tex = new Texture2D(squareSize, squareSize);
            for (var i = 0; i < tex.width; i++)
            {
                for (var j = 0; j < tex.height; j++)
                {
                    var color = bgColor;
                    if (i >= x && i < x + width && j >= y && j < y + height)
                    {
                        color = origin[i - x, j - y];
                    }

                    tex.SetPixel(i, j, color);
                }
            }

            tex.Apply();

            // The texture returned is the same object passed to `Bilinear`; the call's return
            // value is not used.
            TextureScaler.Bilinear(tex, (int)outputSize.x, (int)outputSize.y);

            return tex;
        }
    }
}

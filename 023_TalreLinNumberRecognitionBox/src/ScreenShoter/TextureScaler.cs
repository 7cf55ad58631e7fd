using UnityEngine;

namespace TalreLin.ScreenShoter
{
    public static class TextureScaler
    {
        /// <summary>
        /// Resizes the texture in place, each new pixel blending the four nearest source pixels.
        /// </summary>
        public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
        {
            var source = new Texture2D(tex.width, tex.height);
            source.SetPixels(tex.GetPixels());

            var pixels = new Color[newWidth * newHeight];
            var ratioX = (float)tex.width / newWidth;
            var ratioY = (float)tex.height / newHeight;
            for (var y = 0; y < newHeight; y++)
            {
                // Pixel centres are matched, so a shrink samples between source pixels.
                var v = (y + 0.5f) * ratioY - 0.5f;
                var y0 = Mathf.FloorToInt(v);
                for (var x = 0; x < newWidth; x++)
                {
                    var u = (x + 0.5f) * ratioX - 0.5f;
                    var x0 = Mathf.FloorToInt(u);
                    var bottom = Color.Lerp(source.GetPixel(x0, y0), source.GetPixel(x0 + 1, y0), u - x0);
                    var top = Color.Lerp(source.GetPixel(x0, y0 + 1), source.GetPixel(x0 + 1, y0 + 1), u - x0);
                    pixels[y * newWidth + x] = Color.Lerp(bottom, top, v - y0);
                }
            }

            tex.Resize(newWidth, newHeight);
            tex.SetPixels(pixels);
            tex.Apply();
        }
    }
}

/*
 * Maps small integer indexes to a fixed palette of opaque Unity colors, converting 0–255 channel
 * values to the 0–1 floats Color expects.
 */
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public static class NoomColorUtililty
    {
        /// <summary>
        /// Each channel is divided by 255, so 255 becomes 1 and 50 becomes about 0.196; inputs
        /// outside 0–255 are not clamped here.
        /// </summary>
        public static Color ConvertToColor(float r, float g, float b, float a)
        {
            Color col = new Color(r / 255, g / 255, b / 255, a / 255);
            return col;
        }

        /// <summary>
        /// Indexes 0 to 10 each return their own opaque entry; any other index, including
        /// negatives, returns Color.black.
        /// </summary>
        public static Color GetNoomColor(int i)
        {
            int a = 255;

            if (i == 0)
                return ConvertToColor(50, 50, 50, a);
            else if (i == 1)
                return ConvertToColor(110, 85, 148, a);
            else if (i == 2)
                return ConvertToColor(255, 153, 0, a);
            else if (i == 3)
                return ConvertToColor(255, 3, 0, a);
            else if (i == 4)
                return ConvertToColor(122, 148, 0, a);
            else if (i == 5)
                return ConvertToColor(150, 146, 142, a);
            else if (i == 6)
                return ConvertToColor(255, 79, 0, a);
            else if (i == 7)
                return ConvertToColor(0, 140, 230, a);
            else if (i == 8)
                return ConvertToColor(255, 103, 182, a);
            else if (i == 9)
                return ConvertToColor(118, 69, 63, a);
            else if (i == 10)
                return ConvertToColor(44, 49, 32, a);
            else return Color.black;
        }
    }
}

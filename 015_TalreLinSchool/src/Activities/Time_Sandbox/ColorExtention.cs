/*
 * Converts between Color32 and hexadecimal strings in RRGGBBAA order, two uppercase digits per
 * channel, with an optional leading '#'.
 */
using UnityEngine;

namespace TalreLin.School.Activities.Time_Sandbox
{
    public static class ColorExtention
    {
        public static string ToHexa(this Color32 _color, bool _addSharp = true)
        {
            // Alpha is always written, so Color32(255, 0, 128, 255) becomes "#FF0080FF", or
            // "FF0080FF" when _addSharp is false.
            return (_addSharp ? "#" : "")
                + (_color).r.ToString("X2")
                + (_color).g.ToString("X2")
                + (_color).b.ToString("X2")
                + (_color).a.ToString("X2");
        }

        public static Color32 HexaToColor32(this string _hex)
        {
            // A '#' is skipped only as the first character; eight hex digits must follow because
            // alpha is always parsed, and an empty string throws at the index.
            int start = _hex[0] == '#' ? 1 : 0;

            // convert the hex to r,g,b and alpha
            byte r = byte.Parse(_hex.Substring(start, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(_hex.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(_hex.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);
            byte a = byte.Parse(_hex.Substring(start + 6, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, a);
        }
    }
}

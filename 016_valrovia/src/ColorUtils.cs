using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static, process-wide palette of named colours with lookups by name, by exact value and by
/// nearest match. SetDColor replaces the palette, while AddDColor and RegisterColor only add names
/// not already present. The closest* methods apply one of three distance measures to every palette
/// colour and return the best one, or white when the palette is empty.
/// </summary>
public static class ColorUtils
{
    private static Dictionary<string, Color> m_DCol = new Dictionary<string, Color>();

    public static void SetDColor(Dictionary<string, Color> _dCol)
    {
        // Clearing first turns this into a replace, because RegisterColor never overwrites an
        // existing name.
        m_DCol.Clear();
        AddDColor(_dCol);
    }

    public static Color GetRandomColor()
    {
        // An empty palette falls back to white; the integer Random.Range excludes its upper bound,
        // so every index from 0 to Count - 1 can be picked.
        Color randCol = Color.white;
        if (m_DCol.Count > 0)
        {
            var lcol = m_DCol.Values.ToList();
            int randInd = Random.Range(0, lcol.Count);
            randCol = lcol[randInd];
        }

        return randCol;
    }

    public static void AddDColor(Dictionary<string, Color> _dCol)
    {
        foreach (var key in _dCol.Keys)
            RegisterColor(key, _dCol[key]);
    }

    public static void RegisterColor(string _name, Color _col)
    {
        if (!m_DCol.ContainsKey(_name))
            m_DCol.Add(_name, _col);
    }

    public static Color GetColor(string _name)
    {
        // Unknown names give white instead of an error.
        Color col = Color.white;
        if (m_DCol.ContainsKey(_name))
            col = m_DCol[_name];

        return col;
    }

    public static string GetColName(Color _col)
    {
        // Matching uses exact float equality, so a colour that differs slightly from a palette
        // entry finds no name.
        string name = "";
        foreach (var key in m_DCol.Keys)
        {
            if (m_DCol[key].Equals(_col))
            {
                name = key;
                break;
            }
        }
        return name;
    }

    public static string GetClosestColName(Color _col, System.Func<Color, Color> _func)
    {
        // Passing one of the closest* methods turns the input into a palette colour, which
        // GetColName can then name.
        return GetColName(_func(_col));
    }

    public static Color closestHueColor(Color _target)
    {
        return GetColor_LL(closestColor1, _target);
    }

    public static Color closestRGBColor(Color _target)
    {
        return GetColor_LL(closestColor2, _target);
    }

    // add also saturation to the fun
    public static Color closestHSBColor(Color _target)
    {
        return GetColor_LL(closestColor3, _target);
    }

    private static Color GetColor_LL(System.Func<System.Collections.Generic.List<Color>, Color, Color> _func, Color _input)
    {
        // Works on a fresh list of the palette values, so the selectors can index by position.
        return GetColor_LLL(m_DCol.Values.ToList(), _func, _input);
    }

    private static Color GetColor_LLL(List<Color> _LCol, System.Func<System.Collections.Generic.List<Color>, Color, Color> _func, Color _input)
    {
        Color col = Color.white;
        if (_LCol.Count > 0)
            col = _func(_LCol, _input);
        return col;
    }

    private static Color closestColor1(System.Collections.Generic.List<Color> colors, Color target)
    {
        // Compares hue only; ties go to the first palette entry with the smallest distance.
        var differenceArray = colors.Select(n => getHueDistance(n, target)).ToList();
        var diffMin = differenceArray.Min(n => n);
        var nearestTo = differenceArray
                              .ToList()
                              .FindIndex(n => n == diffMin);
        return colors[nearestTo];
    }

    private static Color closestColor2(System.Collections.Generic.List<Color> colors, Color target)
    {
        // Euclidean RGB distance; FindIndex recomputes the same values, so it finds the first
        // entry at the minimum.
        var colorDiffs = colors.Select(n => ColorDiff(n, target)).Min(n => n);
        var nearest = colors.FindIndex(n => ColorDiff(n, target) == colorDiffs);
        return colors[nearest];
    }

    private static Color closestColor3(System.Collections.Generic.List<Color> colors, Color target)
    {
        var s0 = ColorNum(target);
        // Adds the gap between saturation-plus-brightness sums to the hue distance, so colours of
        // the same hue but different vividness are told apart.
        var differenceArray = colors.Select(n => Mathf.Abs(ColorNum(n) - s0) + getHueDistance(n, target)).ToList();
        var diffMin = differenceArray.Min(x => x);
        var nearestTo = differenceArray
                              .ToList()
                              .FindIndex(n => n == diffMin);
        return colors[nearestTo];
    }

    private static float getBrightness(Color c)
    {
        ColorHSB cHsb = ColorHSB.FromColor(c);
        // Brightness here is the largest RGB channel, as computed by FromColor.
        return cHsb.b;
    }

    private static float getHueDistance(float hue1, float hue2)
    {
        var diff = Mathf.Abs(hue1 - hue2);
        // Hues wrap around: 0.9 and 0.1 are 0.2 apart, not 0.8.
        return diff > 0.5f ? 1f - diff : diff;
    }

    private static float getHueDistance(Color _c1, Color _c2)
    {
        ColorHSB cHsb1 = ColorHSB.FromColor(_c1);
        ColorHSB cHsb2 = ColorHSB.FromColor(_c2);
        return getHueDistance(cHsb1.h, cHsb2.h);
    }

    private static float ColorNum(Color c)
    {
        ColorHSB cHsb = ColorHSB.FromColor(c);
        return cHsb.s + cHsb.b;
    }

    private static float ColorDiff(Color c1, Color c2)
    {
        return Mathf.Sqrt((c1.r - c2.r) * (c1.r - c2.r)
                          + (c1.g - c2.g) * (c1.g - c2.g)
                          + (c1.b - c2.b) * (c1.b - c2.b));
    }

    /// <summary>
    /// Holds a colour as floats on a 0..255 scale; CreateCol scales up and ToColor scales back down
    /// without rounding to integers.
    /// </summary>
    public class MyColor
    {
        float r, g, b, a;

        public Color ToColor()
        {
            Color col = new Color();
            col.r = r / 255;
            col.g = g / 255;
            col.b = b / 255;
            col.a = a / 255;

            return col;
        }

        public static MyColor CreateCol(Color _col)
        {
            MyColor MCol = new MyColor();

            MCol.r = _col.r * 255;
            MCol.g = _col.g * 255;
            MCol.b = _col.b * 255;
            MCol.a = _col.a * 255;

            return MCol;
        }
    }
}

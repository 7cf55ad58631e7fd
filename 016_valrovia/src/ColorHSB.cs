/*
 * Mutable hue, saturation and brightness colour with every component in 0..1, hue being a fraction
 * of a full turn. FromColor and ToColor convert to and from Unity's RGB Color, and Lerp blends two
 * such colours taking the shorter way round the hue circle.
 */
using UnityEngine;

public class ColorHSB
{
    public float h;
    public float s;
    public float b;
    public float a;

    public ColorHSB(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public ColorHSB(float h, float s, float b)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = 1f;
    }

    public ColorHSB(Color col)
    {
        ColorHSB tempValue = ColorHSB.FromColor(col);
        this.h = tempValue.h;
        this.s = tempValue.s;
        this.b = tempValue.b;
        this.a = tempValue.a;
    }

    public static ColorHSB FromColor(Color color)
    {
        // Black (max ≤ 0) returns hue, saturation and brightness of 0 with alpha kept, which also
        // avoids dividing by max.
        ColorHSB ret = new ColorHSB(0f, 0f, 0f, color.a);

        float r = color.r;
        float g = color.g;
        float b = color.b;

        float max = Mathf.Max(r, Mathf.Max(g, b));

        if (max <= 0)
        {
            return ret;
        }

        float min = Mathf.Min(r, Mathf.Min(g, b));
        float dif = max - min;

        // The largest channel picks the 120° base and the other two set the offset. Example:
        // orange (1, 0.5, 0) has red as max and b > g false, so h = 0.5 / 1 * 60 = 30°, stored as
        // about 0.083, with s = 1 and b = 1.
        if (max > min)
        {
            if (g == max)
            {
                ret.h = (b - r) / dif * 60f + 120f;
            }
            else if (b == max)
            {
                ret.h = (r - g) / dif * 60f + 240f;
            }
            else if (b > g)
            {
                // Red is the maximum and blue is above green, so the angle lands between 300 and
                // 360 instead of going negative.
                ret.h = (g - b) / dif * 60f + 360f;
            }
            else
            {
                ret.h = (g - b) / dif * 60f;
            }
            if (ret.h < 0)
            {
                ret.h = ret.h + 360f;
            }
        }
        else
        {
            // Equal channels form a grey, which has no hue.
            ret.h = 0;
        }


        ret.h *= 1f / 360f;
        // Saturation is the channel spread relative to the brightest channel.
        ret.s = (dif / max) * 1f;
        ret.b = max;
        return ret;
    }

    public static Color ToColor(ColorHSB hsbColor)
    {
        float r = hsbColor.b;
        float g = hsbColor.b;
        float b = hsbColor.b;
        // Zero saturation yields a grey with every channel equal to brightness.
        if (hsbColor.s != 0)
        {
            float max = hsbColor.b;
            float dif = hsbColor.b * hsbColor.s;
            float min = hsbColor.b - dif;

            // Rebuilds the channels from the 60° sector: brightness and saturation give the max
            // and min channels, and the third ramps linearly. Example: h = 30°, s = 1, b = 1 gives
            // max 1 and min 0, and the first branch returns r = 1, g = 0.5, b = 0.
            float h = hsbColor.h * 360f;

            if (h < 60f)
            {
                r = max;
                g = h * dif / 60f + min;
                b = min;
            }
            else if (h < 120f)
            {
                r = -(h - 120f) * dif / 60f + min;
                g = max;
                b = min;
            }
            else if (h < 180f)
            {
                r = min;
                g = max;
                b = (h - 120f) * dif / 60f + min;
            }
            else if (h < 240f)
            {
                r = min;
                g = -(h - 240f) * dif / 60f + min;
                b = max;
            }
            else if (h < 300f)
            {
                r = (h - 240f) * dif / 60f + min;
                g = min;
                b = max;
            }
            else if (h <= 360f)
            {
                r = max;
                g = min;
                b = -(h - 360f) * dif / 60 + min;
            }
            else
            {
                // A hue above one full turn produces black.
                r = 0;
                g = 0;
                b = 0;
            }
        }

        return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
    }

    public Color ToColor()
    {
        return ColorHSB.ToColor(this);
    }

    public override string ToString()
    {
        return "H:" + h + " S:" + s + " B:" + b;
    }

    public static ColorHSB Lerp(ColorHSB a, ColorHSB b, float t)
    {
        float resH, resS;

        // A black colour's hue and saturation carry no meaning, so the other colour's are used and
        // only brightness and alpha blend.
        if (a.b == 0)
        {
            resH = b.h;
            resS = b.s;
        }
        else if (b.b == 0)
        {
            resH = a.h;
            resS = a.s;
        }
        else
        {
            // A grey likewise has no meaningful hue, so the other colour's hue is kept while
            // saturation still blends.
            if (a.s == 0)
                resH = b.h;
            else if (b.s == 0)
                resH = a.h;
            else
            {
                // LerpAngle takes the shorter arc: 350° to 10° at t = 0.5 gives 360°, which passes
                // the wrap loops unchanged and becomes hue 1.
                float angle = Mathf.LerpAngle(a.h * 360, b.h * 360, t);
                while (angle < 0) angle += 360;
                while (angle > 360) angle -= 360;
                resH = angle / 360;
            }
            resS = Mathf.Lerp(a.s, b.s, t);
        }

        return new ColorHSB(resH,
                            resS,
                            Mathf.Lerp(a.b, b.b, t),
                            Mathf.Lerp(a.a, b.a, t));
    }
}

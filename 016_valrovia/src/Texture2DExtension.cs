/*
 * Samples a texel at a float position, rounding each coordinate to the nearest integer.
 */
using UnityEngine;

public static class Texture2DExtension
{
    public static Color GetPixel(this Texture2D _tex, Vector2 _pos)
    {
        int x = Mathf.RoundToInt(_pos.x);
        int y = Mathf.RoundToInt(_pos.y);
        return _tex.GetPixel(x, y);
    }



}

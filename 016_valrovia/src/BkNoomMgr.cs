/*
 * Maps small integer indices to fixed colors given as 0–255 channel values; indices 0 to 10 have
 * entries and any other index yields black, with a second table that substitutes other values for
 * 0 and 10 and defers to the first for the rest.
 */
using UnityEngine;

public class BkNoomMgr
{
    public static Color ConvertToColor(float r, float g, float b, float a)
    {
		// Scales each 0–255 channel into Unity's 0–1 range, e.g. 255 gives 1.0 and 50 gives about
		// 0.196.
		return new Color(r/255.0f, g/255.0f, b/255.0f, a/255.0f);
    }

	public static Color GetNoomColor(int i)
	{
		int alpha = 255;
		if (i == 0) {
			return ConvertToColor (50, 50, 50, alpha);
		} else if (i == 1) {
			return ConvertToColor (110, 85, 148, alpha);
		} else if (i == 2) {
			return ConvertToColor (255, 153, 0, alpha);
		} else if (i == 3) {
			return ConvertToColor (255, 3, 0, alpha);
		} else if (i == 4) {
			return ConvertToColor (122, 148, 0, alpha);
		} else if (i == 5) {
			return ConvertToColor (150, 146, 142, alpha);
		} else if (i == 6) {
			return ConvertToColor (255, 79, 0, alpha);
		} else if (i == 7) {
			return ConvertToColor (0, 140, 230, alpha);
		} else if (i == 8) {
			return ConvertToColor (255, 103, 182, alpha);
		} else if (i == 9) {
			return ConvertToColor (118, 69, 63, alpha);
		} else if (i == 10) {
			return ConvertToColor (44, 49, 32, alpha);
		}

		return Color.black;
	}

	public static Color GetColorOnBlack(int i)
	{
		int alpha = 255;

		if (i == 0) {
			return ConvertToColor (150, 150, 150, alpha);
		} else if (i == 10) {
			return ConvertToColor(144,149,132,alpha);
		}

		return GetNoomColor (i);
    }
}

/*
 * Maps a small integer, which the bars pass as their size, to a fixed opaque color given in 0..255
 * channels.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class NTColor {
		public static Color ConvertToColor(float r, float g, float b, float a) {
			// Each channel is divided by 255, so 255 maps to 1.
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		public static Color GetColorNoom(int i) {
			int a = 255;
			if (i == 0) return ConvertToColor(50, 50, 50, a); // 1
			if (i == 1) return ConvertToColor(110, 85, 148, a);// 2
			if (i == 2) return ConvertToColor(255, 153, 0, a);// 3
			if (i == 3) return ConvertToColor(255, 3, 0, a);// 4
			if (i == 4) return ConvertToColor(122, 148, 0, a);// 5
			if (i == 5) return ConvertToColor(150, 146, 142, a);// 6
			if (i == 6) return ConvertToColor(255, 79, 0, a); // 7
			if (i == 7) return ConvertToColor(0, 140, 230, a); // 8
			if (i == 8) return ConvertToColor(255, 103, 182, a);// 9
			if (i == 9) return ConvertToColor(118, 69, 63, a);// 10
			if (i == 10) return ConvertToColor(44, 49, 32, a);// 11
			// Any index outside 0..10 gives black.
			return Color.black;
		}
	}
}

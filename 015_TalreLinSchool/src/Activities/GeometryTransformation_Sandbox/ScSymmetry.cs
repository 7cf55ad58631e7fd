/*
 * Sandbox controller for the symmetry activity that can also render guide images into colour
 * signals. One helper draws N lines through the centre at equal angles, and another draws an
 * N-by-N grid. Both draw each line at nine pixel offsets with fading alpha to make a soft, thick
 * stroke, and both convert the result into a texture.
 */
using TalreLin.School.Core.Activities.Sandbox;
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
	public class ScSymmetry : ActivitySandboxController<GeometryTransformationSandboxConfig>
	{
		/// <summary>
		/// The eight neighbouring offsets plus the centre; each line is repeated at every one of
		/// them.
		/// </summary>
		private P2i[] APnt = {new P2i(1,1), new P2i(-1,1), new P2i(1,-1), new P2i(-1,-1), new P2i(1,0), new P2i(-1,0), new P2i(0,1), new P2i(0,-1), new P2i(0,0)};
		/// <summary>
		/// Alpha for the offset at the same index: 0.125 for diagonals, 0.25 for edge neighbours
		/// and 0.5 for the centre.
		/// </summary>
		private float[] ANiveauGris = { 0.125f, 0.125f, 0.125f, 0.125f, 0.25f, 0.25f, 0.25f, 0.25f, 0.5f };

		public override void ComputeConfig(GeometryTransformationSandboxConfig config)
		{
			base.ComputeConfig(config);
		}

		/// <summary>
		/// Draws N lines through the centre of a 511x511 signal at angles k*2π/N. Each line runs
		/// twice the half-length out from the centre on both sides, so it overshoots the canvas.
		/// For example, k=0 goes from (-255,255) to (765,255).
		/// </summary>
		void CreateRotationImage(int N)
		{
			int DemiLongueur = 255;
			Texture2D TextureImage = new Texture2D(4,4);
			var TextureSg = new SgSignal<Color>(DemiLongueur*2+1, DemiLongueur*2+1);
			TextureSg.SetAll(new Color(1, 1, 1, 0));
			for (int k = 0; k < N; k++)
			{
				float cosi = Mathf.Cos((k * 2 * Mathf.PI) / N);
				float sinu = Mathf.Sin((k * 2 * Mathf.PI) / N);
				P2i P0 = new P2i(Mathf.RoundToInt(DemiLongueur - DemiLongueur * 2 * cosi), Mathf.RoundToInt(DemiLongueur - DemiLongueur * 2 * sinu));
				P2i P1 = new P2i(Mathf.RoundToInt(DemiLongueur + DemiLongueur * 2 * cosi), Mathf.RoundToInt(DemiLongueur + DemiLongueur * 2 * sinu));
				for (int j = 0; j < APnt.Length; j++)
				{
					TextureSg.SetLine(P0 + APnt[j], P1 + APnt[j], new Color(0.5f, 0.5f, 0.5f, ANiveauGris[j]));
				}
			}

			// A second pass lays a fully opaque line over each soft stroke so the core stays
			// solid.
			for (int k = 0; k < N; k++)
			{
				float cosi = Mathf.Cos((k * 2 * Mathf.PI) / N);
				float sinu = Mathf.Sin((k * 2 * Mathf.PI) / N);
				P2i P0 = new P2i(Mathf.RoundToInt(DemiLongueur - DemiLongueur * 2 * cosi), Mathf.RoundToInt(DemiLongueur - DemiLongueur * 2 * sinu));
				P2i P1 = new P2i(Mathf.RoundToInt(DemiLongueur + DemiLongueur * 2 * cosi), Mathf.RoundToInt(DemiLongueur + DemiLongueur * 2 * sinu));
				TextureSg.SetLine(P0, P1, new Color(0.5f, 0.5f, 0.5f, 1.0f));
			}

			SgColor.TextureFromColor(ref TextureImage, TextureSg);
		}

		/// <summary>
		/// Draws N-1 evenly spaced vertical and horizontal lines on a 255x255 signal. With N=4,
		/// they sit at 255*k/4, which is 63, 127 and 191.
		/// </summary>
		void CreateGridImage(int N, int width)
		{
			Texture2D TextureImage = new Texture2D(4,4);
			var TextureSg = new SgSignal<Color>(255,255);
			TextureSg.SetAll(new Color(1, 1, 1, 0));
			int start = 0;
			// With width 0, only the last offset, the centre at alpha 0.5, is drawn, which gives
			// thin lines.
			if (width == 0)
			{
				start = APnt.Length - 1;
			}
			for (int j = start; j < APnt.Length; j++)
			{

				for (int k = 1; k < N; k++)
				{
					// Integer division rounds the position down.
					int longueur = TextureSg.GetWidth() * k / N;
					P2i P0 = new P2i(longueur, 0);
					P2i P1 = new P2i(longueur, TextureSg.GetHeight());
					TextureSg.SetLine(P0 + APnt[j], P1 + APnt[j], new Color(0.5f, 0.5f, 0.5f, ANiveauGris[j]));
				}

				for (int k = 1; k < N; k++)
				{
					int longueur = TextureSg.GetHeight() * k / N;
					P2i P0 = new P2i(0,longueur);
					P2i P1 = new P2i(TextureSg.GetWidth(),longueur);
					TextureSg.SetLine(P0 + APnt[j], P1 + APnt[j], new Color(0.5f, 0.5f, 0.5f, ANiveauGris[j]));
				}
			}

			SgColor.TextureFromColor(ref TextureImage, TextureSg);
		}
	}
}

/*
 * Thresholds float signals into 0/1 or stepped masks, and dilates int signals by one step, taking
 * the maximum over a 4- or 8-connected neighbourhood. Each dilation handles the top row, the
 * middle rows and the bottom row separately, and the first and last column of each, so that only
 * pixels inside the image are combined. Each function allocates its destination when it is null or
 * differs in size from the source.
 */
using UnityEngine;

public class SgMorpho {

	public static void ThresholdMax  (ref SgSignal<float> Dst, SgSignal<float> Src, float Threshold)
	{
		if(Dst == null || Dst.GetSize() != Src.GetSize())
		{
			Dst = new SgSignal<float>(Src.GetWidth(), Src.GetHeight());
		}
		int nb = Src.GetNb ();
		for(int i = 0 ; i<nb ; i++)
		{
			Dst.Set(i, Src.Get(i) >= Threshold ? 1 : 0);
		}
	}

	public static void ThresholdMin (ref SgSignal<float> Dst, SgSignal<float> Src, float Threshold)
	{
		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<float> (Src.GetWidth (), Src.GetHeight ());
		}
		int nb = Src.GetNb ();
		for (int i = 0; i < nb; i++) {
			Dst.Set (i, Src.Get (i) <= Threshold ? 1 : 0);
		}
	}
	public static void ThresholdMinMax   (ref SgSignal<float> Dst, SgSignal<float> Src, float ThresholdMin, float ThresholdMax)
	{
		if(Dst == null || Dst.GetSize() != Src.GetSize())
		{
			Dst = new SgSignal<float>(Src.GetWidth(), Src.GetHeight());
		}
		int nb = Src.GetNb ();
		for(int i = 0 ; i<nb ; i++)
		{
			float val = Src.Get(i);
			// The result is 1 only when val lies within [ThresholdMin, ThresholdMax], both ends
			// included.
			Dst.Set(i, val >= ThresholdMin ? val<=ThresholdMax?1 : 0 : 0);
		}
	}

	public static void MultiThreshold   (ref SgSignal<float> Dst, SgSignal<float> Src, float ThresholdMin, float ThresholdMax, int NbVal)
	{
		if(Dst == null || Dst.GetSize() != Src.GetSize())
		{
			Dst = new SgSignal<float>(Src.GetWidth(), Src.GetHeight());
		}
		int nb = Src.GetNb ();
		for(int i = 0 ; i<nb ; i++)
		{
			float val = Src.Get(i);
			// Values in range are rounded up to a multiple of 1/NbVal; values above ThresholdMax
			// give 1 and values below ThresholdMin give 0. With ThresholdMin 0.2, ThresholdMax 1
			// and NbVal 4, val 0.5 gives ceil(0.3*4/1)/4 = 0.5, and val 0.2 gives 0.
			Dst.Set(i, val >= ThresholdMin ? val<=ThresholdMax? Mathf.Ceil((val-ThresholdMin)*NbVal/ThresholdMax)/NbVal : 1 : 0);
		}
	}

	#region inspector fenetre current Morpho
	static int Max (int v1, int v2)
	{
		return (v1 > v2) ? v1 : v2;
	}
	
	static int Max (int v1, int v2, int v3)
	{
		return Max (Max (v1, v2), v3);
	}
	
	static int Max (int v1, int v2, int v3, int v4)
	{
		return Max (Max (v1, v2), Max (v3, v4));
	}
	
	static int Max (int v1, int v2, int v3, int v4, int v5)
	{
		return Max (Max (v1, v2), Max (v3, v4), v5);
	}
	static int Max (int v1, int v2, int v3, int v4, int v5, int v6)
	{
		return Max (Max (v1, v2), Max (v3, v4), Max (v5, v6));
	}
	
	static int Max (int v1, int v2, int v3, int v4, int v5, int v6, int v7,
	               int v8, int v9)
	{
		// Nested pairwise maxima; this 9-value form serves the 3x3 window of DilateOnce8C.
		return Max (Max (v1, v2, v3, v4), Max (v5, v6, v7, v8), v9);
	}

	#endregion
	public static void DilateOnce4C (ref SgSignal<int> Dst, SgSignal<int> Src)
	{
		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<int> (Src.GetSize ());
		}
		int height = Src.GetHeight ();
		int width = Src.GetWidth ();
		int heightM1 = height - 1;
		int widthM1 = width - 1;
		
		// 2. One-pixel bands duplicate borders
		// left column
		Dst.Set (0, Max (Src.Get(0), Src.Get(1), Src.Get(width)));
		// Top row: each pixel takes the max of itself, its left and right neighbours and the pixel
		// below, Get(j,1). The two corners use only the neighbours that lie inside the image.
		for (int j = 1; j < widthM1; j++) {
			Dst.Set (j, Max (Src.Get(j - 1), Src.Get(j), Src.Get(j+1), Src.Get(j,1)));
		}
		Dst.Set (widthM1, Max (Src.Get(widthM1 - 1), Src.Get(widthM1), Src.Get(width + widthM1)));
		
		// 3. Central rows
		for (int i = 1; i < heightM1; i++) {
			// central pixels
			// left band
			Dst.Set (0, i, Max (Src.Get(0, i - 1), Src.Get(0, i), Src.Get(1, i), Src.Get(0, i + 1)));
			// central columns
			for (int j = 1; j < widthM1; j++) {
				// Interior pixel: the max over the plus-shaped cross of the pixel and its four
				// edge neighbours. After one pass, a single 5 among zeros becomes a plus of five
				// pixels of 5.
				Dst.Set (j, i, Max (Src.Get(j, i - 1), Src.Get(j - 1, i), Src.Get(j, i), Src.Get(j + 1, i), Src.Get(j, i + 1)));
			}
			// right band
			Dst.Set (widthM1, i, Max (Src.Get(widthM1, i - 1), Src.Get(widthM1 - 1, i), Src.Get(widthM1, i), Src.Get(widthM1, i + 1)));
		}
		
		// 4. One-pixel bands duplicate borders
		// left column
		Dst.Set (0, heightM1, Max (Src.Get(0, heightM1 - 1), Src.Get(0, heightM1), Src.Get(1, heightM1)));
		
		// The bottom row uses the pixel above in place of the one below.
		for (int j = 1; j < widthM1; j++) {
			Dst.Set (j, heightM1, Max (Src.Get(j, heightM1 - 1), Src.Get(j - 1, heightM1), Src.Get(j, heightM1), Src.Get(j + 1, heightM1)));
		}
		
		// right column
		Dst.Set (widthM1, heightM1, Max (Src.Get(widthM1, heightM1 - 1), Src.Get(widthM1 - 1, heightM1), Src.Get(widthM1, heightM1)));
	}
	
	public static void DilateOnce8C (ref SgSignal<int> Dst, SgSignal<int> Src)
	{
		
		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<int> (Src.GetSize ());
		}
		int height = Src.GetHeight ();
		int width = Src.GetWidth ();
		int heightM1 = height - 1;
		int widthM1 = width - 1;
		
		// 2. One-pixel bands duplicate borders
		// left column
		Dst.Set (0, Max (Src.Get(0), Src.Get(1), Src.Get(width), Src.Get(width + 1)));
		// Top row of the 8-connected version: the max covers the three pixels in row 0 and the
		// three directly below them in row 1.
		for (int j = 1; j < widthM1; j++) {
			Dst.Set (j, Max (Src.Get(j - 1), Src.Get(j), Src.Get(j+1), Src.Get(j - 1,1), Src.Get(j,1), Src.Get(j+1, 1)));
		}
		Dst.Set (widthM1, Max (Src.Get(widthM1 - 1), Src.Get(widthM1), Src.Get(widthM1+widthM1), Src.Get(width + widthM1)));
		
		// 3. Central rows
		for (int i = 1; i < heightM1; i++) {
			// central pixels
			// left band
			Dst.Set (0, i, Max (Src.Get(0, i - 1), Src.Get(1, i - 1), Src.Get(0, i), Src.Get(1, i), Src.Get(0, i + 1), Src.Get(1, i + 1)));
			// central columns
			for (int j = 1; j < widthM1; j++) {
				// Interior pixel: the max over the full 3x3 window, so an isolated 5 among zeros
				// grows into a 3x3 block of 5 after one pass.
				Dst.Set (j, i, Max (Src.Get(j - 1, i - 1), Src.Get(j, i - 1), Src.Get(j + 1, i - 1), 
				                              Src.Get(j - 1, i), Src.Get(j, i), Src.Get(j + 1, i),
				                              Src.Get(j - 1, i + 1), Src.Get(j, i + 1), Src.Get(j + 1, i + 1)));
			}
			// right band
			Dst.Set (widthM1, i, Max (Src.Get(widthM1 - 1, i - 1), Src.Get(widthM1, i - 1), Src.Get(widthM1 - 1, i), Src.Get(widthM1, i), Src.Get(widthM1 - 1, i + 1), Src.Get(widthM1, i + 1)));
		}
		
		// 4. One-pixel bands duplicate borders
		// left column
		
		Dst.Set (0, heightM1, Max (Src.Get(0, heightM1 - 1), Src.Get(1, heightM1 - 1), Src.Get(0, heightM1), Src.Get(1, heightM1)));
		// Bottom row: the max over the three pixels in the last row and the three above them.
		for (int j = 1; j < widthM1; j++) {
			Dst.Set (j, heightM1, Max (Src.Get(j - 1, heightM1 - 1), Src.Get(j, heightM1 - 1), Src.Get(j + 1, heightM1 - 1), Src.Get(j - 1, heightM1), Src.Get(j, heightM1), Src.Get(j + 1, heightM1)));
		}
		// right column
		Dst.Set (widthM1, heightM1, Max (Src.Get(widthM1 - 1, heightM1 - 1), Src.Get(widthM1, heightM1 - 1), Src.Get(widthM1 - 1, heightM1), Src.Get(widthM1, heightM1)));
	}
}

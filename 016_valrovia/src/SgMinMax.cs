/*
 * Finds the global maximum of a float signal and where it occurs, and marks local maxima or ridge
 * and groove pixels. The marking copies the source value where a neighbourhood test holds and
 * writes 0 elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

public class SgMinMax
{
	#region inspector buffer imagette 
	public static float ComputeMax (SgSignal<float> _Sig)
	{
		// An empty signal returns float.MinValue; otherwise the scan starts from the first sample.
		int nb = _Sig.GetNb ();
		float max = float.MinValue;
		if (nb == 0)
			return max;
		
		max = _Sig.Get (0, 0);
		for (int i = 1; i < nb; i++) {
			if (_Sig.Get (i) > max) {
				max = _Sig.Get (i);
			}
		}
		return max;
	}
	
	public static float ComputeMax (out List<P2i> _LPnt, SgSignal<float> _Sig)
	{
		float max = ComputeMax (_Sig);
		int nb = _Sig.GetNb ();
		int width = _Sig.GetWidth ();
		
		_LPnt = new List<P2i> ();
		// Positions are collected by exact equality with the maximum, so every tie is listed.
		// Index i maps to (i % width, i / width), e.g. width 4 and i 6 give (2,1).
		for (int i = 0; i < nb; i++) {
			if (_Sig.Get (i) == max) {
				_LPnt.Add (new P2i (i % width, i / width));
			}
		}
		return max;
	}
	#endregion

	// LocaMax Un point (i,j) est le maximum local si  aucun de ses voisins 
	// n est plus grand que lui 
	public static void LocalMax (ref SgSignal<float> Dst, SgSignal<float> Src, SgNeighbor _Neighbor)
	{
		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<float> (Src.GetWidth (), Src.GetHeight ());
		}

		int width = Src.GetWidth ();
		int height = Src.GetHeight ();

		SgNeighbor.Neighbor[] nbr = _Neighbor.m_ANbr;

		for (int j = 0; j < height; j++)
		{
			for (int i = 0; i < width; i++)
			{
				// The value is written first and cleared to 0 as soon as one in-image neighbour is
				// strictly greater, so equal neighbours on a plateau all keep their values.
				float val = Src.Get (i,j);
				Dst.Set (i,j, val);
				for (int n = 0; n < nbr.Length; n++)
				{
					int X = i+nbr[n].dx;
					if(X<0 || X>=width) continue;
					int Y = j+nbr[n].dy;
					if (Y<0 || Y>=height) continue;
					if(Src.Get (X,Y)>val)
					{
						Dst.Set (i,j, 0.0f);
						break;
					}
				}
			}
		}
		return;
	}
	public static void LocalRidge (ref SgSignal<float> Dst, SgSignal<float> Src)
	{
		SgNeighbor V8 = new SgNeighbor();
		V8.Create8();
		
		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<float> (Src.GetWidth (), Src.GetHeight ());
		}
		int width = Src.GetWidth ();
		int height = Src.GetHeight ();
		SgNeighbor.Neighbor[] nbr = V8.m_ANbr;

		// The outermost rows and columns are skipped, so every neighbour read lies inside the
		// image, and those border pixels of Dst keep whatever they held.
		for (int j = 1; j < height-1; j++) 
		{
			for (int i = 1; i < width-1; i++)
			{
				Dst.Set (i, j, 0.0f);
				// Voisins horizontaux
				float v0 = Src.Get (i + nbr [0].dx, j + nbr [0].dy); // On evite d'utiliser les 8 arcs en utilsant la symetrie du support
				float v4 = Src.Get (i + nbr [4].dx, j + nbr [4].dy);
				float v2 = Src.Get (i + nbr [2].dx, j + nbr [2].dy);
				float v6 = Src.Get (i + nbr [6].dx, j + nbr [6].dy);
				// A pixel keeps its source value when both samples of one neighbour pair lie
				// strictly below, or strictly above, both samples of the opposite pair.
				if (Mathf.Max (v0, v4) < Mathf.Min (v2, v6)) {
					Dst.Set (i, j, Src.Get (i,j));
				}
				if (Mathf.Min (v0, v4) > Mathf.Max (v2, v6)) {
					Dst.Set (i, j, Src.Get (i,j));
				}
				// Voisins verticaux
				float v1 = Src.Get (i + nbr [1].dx, j + nbr [1].dy);
				float v5 = Src.Get (i + nbr [5].dx, j + nbr [5].dy);
				float v3 = Src.Get (i + nbr [3].dx, j + nbr [3].dy);
				float v7 = Src.Get (i + nbr [7].dx, j + nbr [7].dy);
				
				if (Mathf.Max (v1, v5) < Mathf.Min (v3, v7)) { // Ridge 
					Dst.Set (i, j, Src.Get (i,j));
				}
				if (Mathf.Min (v1, v5) > Mathf.Max (v3, v7)) { //Groove
					Dst.Set (i, j, Src.Get (i,j));
				}
			}
		}
	}
}

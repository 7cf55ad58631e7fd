using UnityEngine;
using System.Collections.Generic;

public class SgDijkstra {
	const float SQ2 = 1.4143f;
	int[] VoisinX = {-1,0,1,-1,1,-1,0,1};
	int[] VoisinY = {-1,-1,-1,0,0,1,1,1};
	float[] VoisinDist = {SQ2,1f,SQ2,1f,1f,SQ2,1f,SQ2};

	/// <summary>
	/// Single-seed overload; it wraps the point in a list.
	/// </summary>
	public void ComputeDistMap (ref SgSignal<float> DistMap, SgSignal<float> CostMap, P2i _StartPnt, float _DistMax)
	{
		List<P2i> LStartPnt = new List<P2i>();
		LStartPnt.Add(_StartPnt);
		ComputeDistMap (ref DistMap, CostMap, LStartPnt, _DistMax);
	}

	/// <summary>
	/// Fills DistMap with the cost-weighted 8-neighbour distance from the nearest seed, capped at
	/// _DistMax. Cells never reached keep _DistMax.
	/// </summary>
	public void ComputeDistMap (ref SgSignal<float> DistMap, SgSignal<float> CostMap, List<P2i> _LStartPnt, float _DistMax)
	{
		int count = 0; // on sert du COUNT pour sortir car si on a un trou, il ne se debouche pas tout seul
		// The queue is FIFO with re-insertion on improvement, so a cell can be processed many
		// times; the loop stops after 10 pops per cell whatever is left.
		int countMax = CostMap.GetNb()*10; // au bout d'un moment on sort du while
		
		if (DistMap == null || DistMap.GetSize () != CostMap.GetSize ()) {
			DistMap = new SgSignal<float> (CostMap.GetWidth (), CostMap.GetHeight ());
		}
		// Only paths shorter than _DistMax get written, because every cell starts at that value.
		DistMap.SetAll (_DistMax); 
		
		// The list is never trimmed; ind walks forward over it, so memory grows with each
		// improvement.
		List<P2i> work = new List<P2i> (DistMap.GetNb () * 4);

		for(int i=0;i< _LStartPnt.Count;i++)
		{
			DistMap.Set (_LStartPnt[i], 0);
			work.Add (_LStartPnt[i]);
		}
		
		int width = CostMap.GetWidth();
		int height = CostMap.GetHeight();
		int ind = 0;
		while (work.Count>ind && count<countMax) {	// on sort de la boucle si COUNT atteint countMax
			count++;
			P2i Pnt = work [ind];
			ind++;
			float dist = DistMap.Get(Pnt); 
			float cost = CostMap.Get(Pnt); 
			
			for(int j = 0 ; j < 8 ; j++)
			{
				int X = Pnt.x+VoisinX[j]; if(X<0 || X>=width) continue;
				int Y = Pnt.y+VoisinY[j]; if(Y<0 || Y>=height) continue;
				int idx = Y*width;
				// The step cost is the cost of the cell being left, times 1 or SQ2 for a diagonal.
				float distp = dist+VoisinDist[j]*cost;
				float val = DistMap.Get (X+idx); 
				if(distp < val) 
				{
					work.Add (new P2i(X,Y));
					DistMap.Set (X+idx,  distp);
				}
			}
		} 
		Debug.Log ("WSgDijkstra Count = " + count.ToString ());
	}
}

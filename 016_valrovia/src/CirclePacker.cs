/*
 * Runs one relaxation pass that packs objects as circles inside a rectangle. Each object's circle
 * comes from its render bounds. Overlapping pairs are pushed apart, and every circle is then drawn
 * a little toward the rectangle's center. Iterate returns new positions with z set to 0 and moves
 * nothing itself, so the caller applies the positions and calls it again for each pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class CirclePacker  {

	long Iterations { get; set; }
	Rect m_Rct { get; set; }

	public CirclePacker(Rect hostCanvas)
	{
		m_Rct = hostCanvas;
	}

	List<Vector3> ComputeLData(List<GameObject> _lgo)
	{
		List<Vector3> _L = new List<Vector3>();
		for(int i= 0 ; i < _lgo.Count ; i++)
		{
			// Bounds size is converted to the object's local-scale units by dividing by lossy
			// scale and multiplying by local scale. The radius, half the larger side, is carried
			// in z of the local position.
			var bound = _lgo[i].BoundsRender(true).size;
			bound.x *= 1/_lgo[i].transform.lossyScale.x; bound.y *= 1/_lgo[i].transform.lossyScale.y;
			bound.x *= _lgo[i].transform.localScale.x; bound.y *= _lgo[i].transform.localScale.y;
			var d = _lgo[i].transform.localPosition;

			d.z = Mathf.Max(bound.x , bound.y);
			d.z = d.z * 0.5f;
		

			_L.Add(d);
		}
		return _L;
	}

	public List<Vector3> Iterate(List<GameObject> _lgo, int iterationCount)
	{
		List<Vector3> elementPositions = new List<Vector3>();

		List<GameObject> _GopackingElements = _lgo;
		List<Vector3> _LElem =  ComputeLData(_GopackingElements);
		Vector3 delta1 =Vector3.zero;
		for (int i = 0; i < _LElem.Count ; i++)
			{
				// Pairs are visited in both orders and updated in place, so later pairs see
				// positions already moved this pass.
				for (int j = 0; j < _LElem.Count ; j++)
				{
					var P1 = _LElem[i];
					var P2 = _LElem[j];
				
					if (i != j)
					{
						float xDist = P2.x - P1.x;
						float yDist = P2.y - P1.y;
						float combinedRadii = P1.z + P2.z ;
						float SquareDist = xDist * xDist + yDist * yDist;

						// The 0.01 tolerance on squared distance ignores tiny overlaps. Two
						// circles of radius 1 at distance 1.5 overlap by 0.5, so each moves 0.25
						// apart along the line joining them.
						if (SquareDist < (combinedRadii * combinedRadii) - 0.01f)
						{
							delta1 = new Vector2(xDist, yDist);
							delta1.Normalize();
							delta1*=(((combinedRadii - Mathf.Sqrt(SquareDist)) * 0.5f));

							P1.x -= delta1.x; P1.y -= delta1.y;
							P2.x += delta1.x; P2.y += delta1.y;
							_LElem[i] = P1; _LElem[j]= P2;
						}
					}
				}
			}
		// With iterationCount 10, each circle moves 1% of its offset toward the center per call.
		float speed = .1f / iterationCount;
		for (int i = 0; i < _LElem.Count; i++)
		{
			Vector3 xy = _LElem[i];
			delta1 = new Vector2((xy.x) - m_Rct.center.x, (xy.y) - m_Rct.center.y);
			delta1 = delta1 * speed;
			xy.x -= delta1.x; xy.y -= delta1.y;
			_LElem[i] = xy;
		}


		for (int i = 0; i < _LElem.Count; i++)
		{
			elementPositions.Add(new Vector3(_LElem[i].x, _LElem[i].y, 0));
		}
		return elementPositions;
	}
  

 
}

/*
 * Normalises a drawing made of several strokes in place. CloudCenter averages every point and
 * measures the larger side of the bounding box, and ResizeAndCenter moves that average to the
 * origin and scales so the larger side becomes newSize. ScaleAndTranslate mirrors y and
 * ResizeAndCenter negates it back, so orientation is kept.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public static class PointCloudOp
    {
		
		//-----------------------------------------------------------------------------------------
		private static Vector2 CloudCenter (List<List<Vector2>> _LLPnt, out float _maxHVWidth)
		{
			// With no strokes or an empty first stroke, the width is zero, so ResizeAndCenter sets
			// every point to the origin.
			if (_LLPnt.Count == 0 || _LLPnt [0].Count == 0) {
				_maxHVWidth = 0.0f;
				return default(Vector2);
			}
			
			Vector2 p0 = _LLPnt [0] [0];
			float minX = p0.x;
			float maxX = p0.x;
			float minY = p0.y;
			float maxY = p0.y;
			
			
			
			Vector2 center = new Vector2 (0.0f, 0.0f);
			int totalLenght = 0;
			List<Vector2> LPTmp;
			Vector2 pnt;
			for (int i = 0; i < _LLPnt.Count; i++) {
				LPTmp = _LLPnt [i];
				totalLenght += LPTmp.Count;
				for (int j = 0; j < LPTmp.Count; j++) {
					pnt = LPTmp [j];
					center += pnt;
					if (pnt.x < minX)
						minX = pnt.x;
					if (pnt.x > maxX)
						maxX = pnt.x;
					if (pnt.y < minY)
						minY = pnt.y;
					if (pnt.y > maxY)
						maxY = pnt.y;
				}
			}
			
			// Example: x from 0 to 4 and y from 1 to 2 give a width of 4.
			_maxHVWidth = Mathf.Max (Mathf.Abs (maxX - minX), Mathf.Abs (maxY - minY));
			center /= (float)totalLenght;
			
			
			return new Vector2 (center.x, center.y);
		}


        //-----------------------------------------------------------------------------------------
        public static void ResizeAndCenter (ref List<List<Vector2>> _LLPnt, float newSize)
		{
			float maxWidth;
			Vector2 center = PointCloudOp.CloudCenter (_LLPnt, out maxWidth);
		
			// Identical points also give zero width; this branch avoids dividing newSize by zero.
			if (maxWidth == 0.0f) {
				for (int i = 0; i < _LLPnt.Count; i++) {
					List<Vector2> LPTmp = _LLPnt [i];
					for (int j = 0; j < LPTmp.Count; j++) {
						LPTmp [j] = Vector2.zero;
					}
				}
				return;
			}
			
			Vector2 V1 = Vector2.zero;
			for (int i = 0; i < _LLPnt.Count; i++) {
				List<Vector2> LPTmp = _LLPnt [i];
				for (int j = 0; j < LPTmp.Count; j++) {
                    // Example: newSize 1.5, width 3, centre (2,2): point (5,2) becomes (1.5,0) and
                    // point (2,5) becomes (0,1.5).
                    Vector2 _temp = MathUtil2.ScaleAndTranslate(LPTmp[j], center, V1, newSize / maxWidth);
                    LPTmp[j] = new Vector2(_temp.x, -_temp.y);
				}
			}
		}
    }

}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Core.Math
{
	public class LPointUtil{
        /// <summary>
        /// Limits the distance between the points of the given point list.
        /// Computes new points if needed
        /// </summary>
        public static List<Vector3> LimitPointDistances(List<Vector3> _lPnt, float distMin=0.15f, float _distMax=0.25f)
        {
            List<Vector3> newList = new List<Vector3>();

            // Modifies the caller's list in place. A removal steps i back so the same point is
            // compared with its new neighbour.
            for (int i = 0; i < _lPnt.Count - 1; ++i)
            {
                float _d = Vector3.Distance(_lPnt[i], _lPnt[i + 1]);
					
                if (_d < distMin)
                {
                    _lPnt.RemoveAt(i + 1);
                    i--;
                }
                else if (_d > _distMax)
                {
                    // Inserts a point 1.5*distMin along the gap; the next pass measures from that
                    // new point, so long gaps are filled step by step. With the defaults the step
                    // is 0.225, inside the 0.15..0.25 range.
                    _lPnt.Insert(i + 1, _lPnt[i] + (_lPnt[i + 1] - _lPnt[i]).normalized * (distMin * 1.5f));
                }
            }

            for (int i = 0; i < _lPnt.Count; ++i)
            {
                Vector3 v = _lPnt[i];
                // The returned copy is flattened to z = 0; the input list keeps its z values.
                v.z = 0;
                newList.Add(v);
            }
			return newList;
        }

        /// <summary>
        /// Indicates whether the given points are positionned in the given orientation
        /// </summary>
        public static bool IsASegment(List<Vector2> _Lv, int _indexS = 0, int _indexE=-1)
        {
            // -1 means the end of the list; the loop then stops before the last index.
            if (_indexE == -1)
                _indexE = _Lv.Count;
            Vector2 _vect = Vector2.zero;
            Vector2 _refVect = _Lv[_indexS] * 2.0f - (Vector2)(Vector3.zero) - _Lv[_indexS];
            float _oriAng = -1.0f;
            float _ang = 0.0f;
            float _deltaAng = 0.0f;
            for(int i = _indexS + 1; i < _indexE - 1; i++)
            {
                _vect = _Lv[i] - _Lv[_indexS];
                if (_oriAng == -1.0f)
                    _oriAng = Vector2.Angle(_vect, _refVect);
                _ang = Vector2.Angle(_vect, _refVect);
                _deltaAng = Mathf.DeltaAngle(_oriAng, _ang);
                if(Mathf.Abs(_deltaAng) > 10.0f)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Computes gravity center of the given point list <paramref name="_lPnt"/>
        /// </summary>
        /// <param name="_indexS">index of the first point to start to compute</param>
        /// <param name="_indexE">index of the last point to start to compute</param>
        public static Vector2 ComputeGravityCenter(List<Vector2> _lPnt, int _indexS, int _indexE)
		{
			Vector2 _g = Vector2.zero;
			int _nb = 0;
            // The start is clamped into the list. The end is inclusive and capped at Count-1, and
            // an empty range divides by 1, giving zero.
            for(int i = Mathf.Max(0, Mathf.Min(_indexS, _lPnt.Count - 1)); i < _lPnt.Count && i <= _indexE; ++i)
			{
				_g += _lPnt[i];
				_nb++;
			}
			return _g / (float)Mathf.Max(1, _nb);
        }
        /// <summary>
        /// Computes gravity center of the given point list <paramref name="_lPnt"/>
        /// </summary>
        public static Vector2 ComputeGravityCenter(List<Vector2> _LPnt)
        {
            Vector2 _GC = default(Vector2);

            if (_LPnt.Count == 0)
                return _GC;

            for (int i = 0; i < _LPnt.Count; ++i)
            {
                _GC.x += _LPnt[i].x;
                _GC.y += _LPnt[i].y;
            }
            // An empty list returns zero before this line, so the division never has a zero count.
            _GC /= _LPnt.Count;

            return _GC;
        }

        /// <summary>
        /// Computes gravity center of the given point list <paramref name="_lPnt"/>
        /// </summary>
        public static Vector3 ComputeGravityCenter(List<Vector3> _LPnt)
        {
            Vector3 _GC = default(Vector3);

            if (_LPnt.Count == 0)
                return _GC;

            for (int i = 0; i < _LPnt.Count; ++i)
            {
                _GC.x += _LPnt[i].x;
                _GC.y += _LPnt[i].y; 
                _GC.z += _LPnt[i].z; 
            }
            _GC /= _LPnt.Count;

            return _GC;
        }

        /// <summary>
        /// Computed the sum of distances between all the points of <paramref name="_LPnt"/>
        /// </summary>
        public static float GetLength(List<Vector2> _LPnt)
        {
            float _length = 0.0f;
            for(int i = 1; i < _LPnt.Count; ++i)
            {
                float _d = Vector2.Distance(_LPnt[i - 1], _LPnt[i]);
                _length += _d;
            }
            return _length;
        }

        /// <summary>
        /// Computes the bounds of the given point list <paramref name="_lpnt"/> in the XY plane
        /// </summary>
        public static Bounds ComputeBounds(List<Vector3> _lpnt)
        {
            // An empty list leaves infinities as the min and max, giving unusable bounds.
            float _minX = Mathf.Infinity;
            float _maxX = -Mathf.Infinity;
            float _minY = Mathf.Infinity;
            float _maxY = -Mathf.Infinity;
            for (int i = 0; i < _lpnt.Count; ++i)
            {
                _minX = Mathf.Min(_minX, _lpnt[i].x);
                _maxX = Mathf.Max(_maxX, _lpnt[i].x);
                _minY = Mathf.Min(_minY, _lpnt[i].y);
                _maxY = Mathf.Max(_maxY, _lpnt[i].y);
            }
            // Only XY is kept; the bounds are flat in z.
            Vector3 _min = new Vector3(_minX, _minY, 0.0f);
            Vector3 _periph = new Vector3(_maxX, _maxY, 0.0f);
            Bounds _TouchBounds = new Bounds();
            _TouchBounds.SetMinMax(_min, _periph);
            return _TouchBounds;
        }
    }
}

/*
 * Models a rotated rectangle in the XY plane from a center, width, height and angle in radians.
 * The constructor sets the four corners first, then derives two edge axes scaled so that a
 * projection onto them runs from 0 to 1 across the box. Nearest-point queries project onto the
 * four edges, and overlap tests run a separating-axis check along each box's axes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Core.Math
{
	public class OBB2D
	{
        /// <summary>
        /// Corners go around the box in order, so 0–1 and 0–3 are the width and height edges that
        /// the axes are taken from.
        /// </summary>
        private Vector2[] m_ACorners = new Vector2[4];
        public Vector2 Center { get; set; }
        public Vector2[] Corners { get { return m_ACorners; } }
        private Vector2[] m_AAxis = new Vector2[2];
        private float[] m_Size = new float[2];
        /// <summary>
        /// Dot product of corner 0 with each axis; the box spans [origin, origin + 1] on that axis.
        /// </summary>
        private float[] m_Origin = new float[2];

		public OBB2D(Vector2 center, float w, float h, float angle)
		{
            ComputeOBB(center, w, h, angle);
		}

        private void ComputeOBB(Vector2 center, float w, float h, float angle)  
        {
            // Example: center (0,0), w 4, h 2 and angle 0 give cX (2,0), hY (0,1) and corners
            // (-2,-1), (2,-1), (2,1), (-2,1).
            Vector2 cX = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            Vector2 hY = new Vector2(-Mathf.Sin(angle), Mathf.Cos(angle));
            cX *= w / 2.0f;
            hY *= h / 2.0f;

            // Computes the 4 corners
            m_ACorners[0] = center - cX - hY;
            m_ACorners[1] = center + cX - hY;
            m_ACorners[2] = center + cX + hY;
            m_ACorners[3] = center - cX + hY;

          
            // Must come after the corners, because the axes and origins are read from them.
            ComputeAxes();
            Center = center;
        }

        /// <summary>
        /// Computes the axe of the OBB
        /// </summary>
        private void ComputeAxes()
        {
            m_AAxis[0] = m_ACorners[1] - m_ACorners[0];
            m_AAxis[1] = m_ACorners[3] - m_ACorners[0];
            m_Size[0] = (m_ACorners[0] - m_ACorners[1]).magnitude;
            m_Size[1] = (m_ACorners[1] - m_ACorners[2]).magnitude;
            for (int i = 0; i < 2; i++)
            {
                // With the box above, axis 0 becomes (4,0)/16 = (0.25,0) and its origin -0.5, so
                // corner 1 projects to 0.5 = origin + 1. Width and height must be nonzero, or this
                // divides by zero.
                m_AAxis[i] /= m_AAxis[i].SqrMagnitude();
                m_Origin[i] = Vector2.Dot(m_ACorners[0], m_AAxis[i]);
            }
        }

        /// <summary>
        /// Returns the closest point projected to the OBB
        /// </summary>
        public Vector2 ClosestPoint2(Vector2 _pnt)
        {
            Vector2[] _P = new Vector2[4];
            float[] _dist = new float[4];
            // The loop covers edges 0–1 through 2–3 and the closing edge 3–0 follows it. Every
            // candidate lies on the boundary, so a point inside the box gets its nearest edge
            // point rather than itself.
            for (int i = 0; i < 3; i++)
            {
                _P[i] = GeometryUtil.PntProjectedOnSegment(_pnt, m_ACorners[i], m_ACorners[i + 1]);
            }
            _P[3] = GeometryUtil.PntProjectedOnSegment(_pnt, m_ACorners[3], m_ACorners[0]);
            for (int i = 0; i < 4; ++i)
            {
                _dist[i] = Vector2.Distance(_P[i], _pnt);
            }
            int _bestI = 0;
            float _bestDist = _dist[0];
            for (int i = 1; i < 4; ++i)
            {
                if (_dist[i] < _bestDist)
                {
                    _bestI = i;
                    _bestDist = _dist[i];
                }
            }
            return _P[_bestI];
        }

        /// <summary>
        /// Returns the closest point projected to the OBB
        /// </summary>
        public Vector3 ClosestPoint3(Vector3 _pnt)
        {
            Vector2 _Pnt = (Vector2)_pnt;
            Vector3 _P3 = (Vector3)ClosestPoint2(_Pnt);
            // Only XY decides the point; the input z is copied back.
            _P3.z = _pnt.z;
            return _P3;
        }

        /// <summary>
        /// Computes the distance between the given position and the OBB
        /// </summary>
        public float DistanceFromPoint(Vector3 _pt)
        {
            return Vector3.Distance(ClosestPoint3(_pt), _pt);
        }
        /// <summary>
        /// Computes the distance between the given position and the OBB
        /// </summary>
        public float DistanceFromPoint(Vector2 _pt)
        {
            return Vector2.Distance(ClosestPoint2(_pt), _pt);
        }

          /// <summary>
          /// Indicates whether the given position is contained in the OBB
          /// </summary>
        public bool ContainsPnt(Vector2 _pt)
        {
            for (int i = 0; i < 2; i++)
            {
                float t = Vector2.Dot(_pt, m_AAxis[i]);
                float tmin = t, tmax = t;
                t = Vector2.Dot(_pt, m_AAxis[i]);
                if(t < tmin)
                {
                    tmin = t;
                }
                else if(t > tmax)
                {
                    tmax = t;
                }
                // Inside on axis i means the projection falls in [origin, origin + 1], with both
                // ends included.
                if (tmin > 1.0f + m_Origin[i] || tmax < m_Origin[i])
                    return false;
            }
            return true;
        }

        private bool Overlaps_LL(OBB2D _obb)
        {
            for (int i = 0; i < 2; ++i)
            {
                // Projects the other box's corners onto this box's axes; if that range misses
                // [origin, origin + 1], this axis separates the boxes.
                float t = Vector2.Dot(_obb.m_ACorners[0], m_AAxis[i]);
                float tmin = t, tmax = t;
                for (int c = 1; c < 4; c++)
                {
                    t = Vector2.Dot(_obb.m_ACorners[c], m_AAxis[i]);
                    if (t < tmin)
                    {
                        tmin = t;
                    }
                    else if (t > tmax)
                    {
                        tmax = t;
                    }
                }
                if (tmin > 1.0f + m_Origin[i] || tmax < m_Origin[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Indicates whether the given OBB overlaps
        /// </summary>
        public bool Overlaps(OBB2D other)
        {
            // Two rectangles can only be separated along one of their four edge directions, so
            // both boxes' axes are needed; boxes that only touch count as overlapping.
            return Overlaps_LL(other) && other.Overlaps_LL(this);
        }
        /// <summary>
        /// Indicates whether the two given OBBs overlaps
        /// </summary>
        public static bool OBBIntersectOBB(Vector2 _center1, Vector2 _size1, float _angle1,
                                            Vector2 _center2, Vector2 _size2, float _angle2)
        {
            OBB2D ob = new OBB2D(_center1, _size1.x, _size1.y, _angle1);
            OBB2D dynob = new OBB2D(_center2, _size2.x, _size2.y, _angle2);
            return ob.Overlaps(dynob);
        }

        /// <summary>
        /// Computes bounds of the OBB
        /// </summary>
        public Bounds GetBounds()
        {
            List<Vector3> _lpnt = new List<Vector3>();
            for (int i = 0; i < Corners.Length; ++i)
            {
                // Returns the axis-aligned XY bounds of the rotated corners, with z set to 0.
                _lpnt.Add(new Vector3(Corners[i].x, Corners[i].y, 0.0f));
            }
            return LPointUtil.ComputeBounds(_lpnt);
        }
	}
}

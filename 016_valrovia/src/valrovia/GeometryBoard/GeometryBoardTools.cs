/*
 * Builds GeometryBoardData from raw coordinate lists and classifies the shape an elastic outlines.
 * Classification first measures the angle at every vertex and drops vertices lying exactly on a
 * straight edge. Shapes with three angles become flag combinations of triangle types. Larger ones
 * are rejected if two edges cross, and are otherwise named by their angle count, with four-sided
 * shapes checked for squares and rectangles. Extension helpers for inclusive range checks and
 * number-to-letter conversion sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.GeometryBoard
{
    public static class GeometryBoardTools
    {
		/// <summary>
		/// Each inner list becomes one elastic on a square board in pivot mode; board sizes and
		/// start coordinate are left at their defaults.
		/// </summary>
		public static GeometryBoardData GetBoardDataFromCoordinates(this List<List<GeoCoordinate>> coordsList)
		{
			var data = new GeometryBoardData();
			data.boardType = BoardyTypes.Square;
			data.mapMode = MapMode.Pivot;

			foreach (var coords in coordsList)
			{
				var elasticData = new GeometryBoardData.ElasticData();
				var linePosList = new List<Vector2>();

				foreach (var c in coords)
				{
					elasticData.CoordList.Add(c);

					linePosList.Add(c.ToVector());
					// Angles and type are recomputed after every added coordinate, so the stored
					// values are those of the complete list.
					elasticData.angles = GeometryShapeDetector.GetGeometryAngles(linePosList);
					// A copy is passed because the classifier removes straight-edge vertices from
					// the list it receives, which would otherwise corrupt linePosList for the next
					// iteration.
					elasticData.geometryType = GeometryShapeDetector.GetGeometryType(new List<Vector2>(linePosList));
				}
				data.elasticDatas.Add(elasticData);
			}

			return data;
		}

		/// <summary>
		/// Both ends are inclusive.
		/// </summary>
		public static bool CheckInRange(this float numberToCheck, float bottom, float top)
		{
			return (numberToCheck >= bottom && numberToCheck <= top);
		}
		public static bool CheckInRange(this int numberToCheck, int bottom, int top)
		{
			return (numberToCheck >= bottom && numberToCheck <= top);
		}

		/// <summary>
		/// 65 and 97 are ASCII 'A' and 'a', and the sign is dropped, so 2 and -2 both give 'C'.
		/// Letters result only for magnitudes 0 to 25.
		/// </summary>
		public static string IntToAlphabet(int number, bool isCaps)
		{
			int aCase = isCaps ? 65 : 97;
			return ((char)(aCase + Mathf.Abs(number))).ToString();
		}
	}

	public static class GeometryShapeDetector
    {
		public static GeometryTypes GetGeometryType(List<Vector2> linePosList)
		{
			// The out argument replaces linePosList with the same list after straight-edge
			// vertices are removed, so the crossing test below runs on the reduced polygon.
			var angleList = GetGeometryAngleWithout180(linePosList, out linePosList);

			if (angleList.Count < 3 || angleList.Contains(0))
			{
				return GeometryTypes.None;
			}

			else if (angleList.Count == 3)
			{
                GeometryTypes type = GeometryTypes.None;
				// Flags combine: 45, 45, 90 gives right angle plus isosceles. 60, 60, 60 gives
				// equilateral plus acute, but not isosceles, since there is only one distinct
				// value.
				if (angleList.Contains(90))
				{
					type |= GeometryTypes.TriangleRightAngle;
				}
				else if (angleList.All(a => a < 90))
				{
					if (angleList.All(a => a == angleList[0]))
					{
						type |= GeometryTypes.TriangleEquilateral;
					}
					type |= GeometryTypes.TriangleAcute;
				}
				else if (angleList.Any(a => a > 90))
				{
					type |= GeometryTypes.TriangleObtuse;
				}
				if (angleList.Distinct().Count() == 2)
				{
					type |= GeometryTypes.TriangleIsosceles;
				}

				return type;
			}

			else
			{
				// Each edge is tested against the edge two steps ahead. For four points this pairs
				// both sets of opposite sides, so a bow-tie returns None.
				for (int i = 0; i < linePosList.Count; i++)
				{
					Vector2 p1 = linePosList[i];
					Vector2 q1 = linePosList[(i + 1) % linePosList.Count];

					Vector2 p2 = linePosList[(i + 2) % linePosList.Count];
					Vector2 q2 = linePosList[(i + 3) % linePosList.Count];

					if (CheckIsIntersect(p1, q1, p2, q2))
					{
						return GeometryTypes.None;
					}
				}

				switch (angleList.Count)
				{
					case 4:
						var p0 = linePosList[0];
						var p1 = linePosList[1];
						if (angleList.All(a => a == 90))
						{
							// A square or rectangle must have all right angles and an axis-aligned
							// first edge; a tilted one falls through to QuadrilateralNoRectangle.
							if (Mathf.Approximately(p0.x, p1.x) || Mathf.Approximately(p0.y, p1.y))
							{
								var lineLongerList = new List<float>();
								for (int i = 0; i < linePosList.Count - 1; i++)
								{
									// Lengths are compared in hundredths, and only the edges
									// between consecutive list entries are measured, not the
									// closing edge. For (0,0), (2,0), (2,1), (0,1) this gives 200,
									// 100, 200, so the result is Rectangle.
									var longer = Mathf.Round(Vector2.Distance(linePosList[i], linePosList[i + 1]) * 100f);
									lineLongerList.Add(longer);
								}
								if (!lineLongerList.Any(l => !Mathf.Approximately(l, lineLongerList[0])))
								{
									return GeometryTypes.Square;
								}
								return GeometryTypes.Rectangle;
							}
						}
						return GeometryTypes.QuadrilateralNoRectangle;
					case 5:
						return GeometryTypes.Pentagon;
					case 6:
						return GeometryTypes.Hexagon;
					default:
						return GeometryTypes.None;

				}
			}
		}
		static bool IsEven(int num)
		{
			if (num % 2 == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The returned angles are listed from the vertex after the first point onward. clearedList
		/// is the same list object as the input, so the removals change the caller's list.
		/// </summary>
		public static List<int> GetGeometryAngleWithout180(List<Vector2> linePosList, out List<Vector2> clearedList)
		{
			var ret = new List<int>();
			clearedList = linePosList;

			if (linePosList.Count < 3)
			{
				return ret;
			}

			var straightLineList = new List<Vector2>();

			for (int i = 0; i < linePosList.Count; i++)
			{
				var center = linePosList[i];
				var oneTarget = linePosList[(i + 1) % linePosList.Count];
				var twoTarget = linePosList[(i + 2) % linePosList.Count];

				// Vector2.Angle is unsigned, 0 to 180. Negating both edge vectors leaves it
				// unchanged, so this is the angle at oneTarget between its neighbours; for (0,0),
				// (1,0), (2,0) it is 180.
				var angle = Vector2.Angle(oneTarget - center, oneTarget - twoTarget);
				// Only an angle of exactly 180 counts as a straight edge; that vertex is dropped
				// and its angle is not listed.
				if (angle.Equals(180f))
				{
					straightLineList.Add(oneTarget);
					continue;
				}
				ret.Add(Mathf.RoundToInt(angle));
			}

			foreach (var lineP in straightLineList)
			{
				clearedList.Remove(lineP);
			}

			return ret;
		}

        /// <summary>
        /// Same measurement as GetGeometryAngleWithout180, but it keeps 180-degree vertices and
        /// leaves the list untouched.
        /// </summary>
        public static List<int> GetGeometryAngles(List<Vector2> linePosList)
        {
			var ret = new List<int>();

			if (linePosList.Count < 3)
			{
				return ret;
			}

			for (int i = 0; i < linePosList.Count; i++)
            {
				var center = linePosList[i];
				var oneTarget = linePosList[(i + 1) % linePosList.Count];
				var twoTarget = linePosList[(i + 2) % linePosList.Count];

				var angle = Vector2.Angle(oneTarget - center, oneTarget - twoTarget);
				ret.Add(Mathf.RoundToInt(angle));
			}

			return ret;
        }

		
		static bool OnSegment(Vector2 p, Vector2 q, Vector2 r)
		{
			if (q.x <= Math.Max(p.x, r.x) && q.x >= Math.Min(p.x, r.x) &&
				q.y <= Math.Max(p.y, r.y) && q.y >= Math.Min(p.y, r.y))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Rounds the cross product to an int, so values closer to zero than 0.5 count as
		/// collinear.
		/// </summary>
		static int Orientation(Vector2 p, Vector2 q, Vector2 r)
		{
			// 0 : Collinear points ||
			// 1 : Clockwise points ||
			// 2 : Counterclockwise points
			int val = Mathf.RoundToInt((q.y - p.y) * (r.x - q.x) - (q.x - p.x) * (r.y - q.y));
			if (val == 0) return 0;  // collinear
			return (val <= 0) ? 2 : 1; // clock or counterclock wise
		}

		static bool CheckIsIntersect(Vector2 p1, Vector2 q1, Vector2 p2, Vector2 q2)
		{
			int o1 = Orientation(p1, q1, p2);
			int o2 = Orientation(p1, q1, q2);
			int o3 = Orientation(p2, q2, p1);
			int o4 = Orientation(p2, q2, q1);

			// The segments cross properly when each one's endpoints lie on opposite sides of the
			// other. The checks below catch collinear touching, using a bounding-box test.
			if (o1 != o2 && o3 != o4)
				return true;
			if (o1 == 0 && OnSegment(p1, p2, q1)) return true;
			if (o2 == 0 && OnSegment(p1, q2, q1)) return true;
			if (o3 == 0 && OnSegment(p2, p1, q2)) return true;
			if (o4 == 0 && OnSegment(p2, q1, q2)) return true;
			
			return false;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.GeometryBoard
{
	/// <summary>
	/// Splits a simple polygon (points in order, either winding) into triangles by ear clipping; the result indexes
	/// the points, three per triangle, all wound like the polygon.
	/// </summary>
	public class Triangulator
	{
		private readonly Vector2[] points;

		public Triangulator(Vector2[] _points)
		{
			points = _points;
		}

		public int[] Triangulate()
		{
			var indices = new List<int>();
			var remaining = new List<int>();
			for (int i = 0; i < points.Length; i++) remaining.Add(i);
			float winding = Mathf.Sign(Area());

			// Each pass clips one ear; a polygon with no ear left (degenerate) stops the loop.
			while (remaining.Count > 3)
			{
				bool clipped = false;
				for (int i = 0; i < remaining.Count && !clipped; i++)
				{
					int a = remaining[(i + remaining.Count - 1) % remaining.Count], b = remaining[i], c = remaining[(i + 1) % remaining.Count];
					if (Cross(points[a], points[b], points[c]) * winding <= 0f || ContainsOther(remaining, a, b, c))
						continue;
					indices.AddRange(new[] { a, b, c });
					remaining.RemoveAt(i);
					clipped = true;
				}
				if (!clipped) break;
			}
			if (remaining.Count == 3) indices.AddRange(remaining);
			return indices.ToArray();
		}

		private float Area()
		{
			float area = 0f;
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 p = points[i], q = points[(i + 1) % points.Length];
				area += p.x * q.y - q.x * p.y;
			}
			return area * 0.5f;
		}

		private static float Cross(Vector2 a, Vector2 b, Vector2 c)
		{
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
		}

		private bool ContainsOther(List<int> remaining, int a, int b, int c)
		{
			foreach (int p in remaining)
			{
				if (p == a || p == b || p == c) continue;
				float d1 = Cross(points[a], points[b], points[p]), d2 = Cross(points[b], points[c], points[p]), d3 = Cross(points[c], points[a], points[p]);
				bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0, hasPos = d1 > 0 || d2 > 0 || d3 > 0;
				if (!(hasNeg && hasPos)) return true;
			}
			return false;
		}
	}
}

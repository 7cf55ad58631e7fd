using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;
using Xunit;

namespace School.Tests
{
    public class Part005Tests
    {
        [Fact]
        public void GeometryAndEasedInterpolation()
        {
            var hit = Vector2.zero;
            Assert.True(GeometryUtil.IntersectSegmentSegment(ref hit, new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
            Assert.True(Vector2.Distance(new Vector2(1, 1), hit) < 1e-4f);

            var square = new List<Vector2> { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) };
            Assert.True(GeometryUtil.PntIsInsideConvexPolygon(new Vector2(1, 3), square));
            Assert.False(GeometryUtil.PntIsInsideConvexPolygon(new Vector2(5, 1), square));

            // Leaves at 45 degrees and comes back at -45: the offset t - t^2 peaks at a quarter of the chord.
            var spline = SplineUtil.CreateSpline(Vector2.zero, new Vector2(1, 1), new Vector2(10, 0), new Vector2(1, -1), 2.5f);
            Assert.Equal(6, spline.Count);
            Assert.True(Vector2.Distance(new Vector2(5, 2.5f), spline[3]) < 1e-3f);

            Assert.Equal(4.5f, Interpolation.Interpolate(2f, 12f, 1f, 2f, Ease.QuadIn), 3);
            Assert.Equal(new Vector2(5, 10), Interpolation.Interpolate(Vector2.zero, new Vector2(10, 20), 1f, 2f, Ease.CubicInOut));
            // Every Ease member is mapped to a function that ends on the end value.
            foreach (Ease ease in Enum.GetValues(typeof(Ease)))
                Assert.Equal(12f, Interpolation.GetEasingFromEnum(ease)(4f, 2f, 10f, 4f), 3);
        }
    }
}

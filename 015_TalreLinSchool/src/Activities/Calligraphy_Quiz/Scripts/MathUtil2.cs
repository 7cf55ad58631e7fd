/*
 * Static 2D geometry helpers for stroke points: vector and segment orientation, centroids, a
 * scale-and-translate that mirrors y, the principal spread of a point set, finite-difference
 * slopes, circumcircle curvature, determinants and polyline length. Every Points2DToEigen overload
 * takes its centre from CenterOfPoints, sums second moments about it, and derives spread values
 * and, when asked, directions; the shorter overloads forward and drop the centre. The curvature
 * helpers go through CircumCenterOfTriangle, which uses the Orthogonal extension. Generic
 * overloads mirror the Vector2 ones by reading IVector2Value.Value, range overloads cover indices
 * from inclusive to exclusive, and nothing is kept between calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
	public static class MathUtil2
	{
		const float epsilon = 0.00001f;
		/// <summary>
		/// π/4 and π/2 in radians; ComputeSegmentOrientation steps by halfPI to bring angles into
		/// the window above -quarterPI and up to quarterPI.
		/// </summary>
		const float quarterPI = 0.7853982f;
		const float halfPI = 1.5707964f;

		//-----------------------------------------------------------------------------------------
		public static float ComputeVectorOrientation (Vector2 AB, bool inDegree = true)
		{
			// Atan2 receives x first, so the angle is measured from the +Y axis toward +X: (0,1)
			// gives 0, (1,0) gives 90 degrees, (0,-1) gives 180 and (-1,0) gives -90.
			float result = Mathf.Atan2 (AB.x, AB.y);
			if (inDegree) {
				result *= Mathf.Rad2Deg;
			}
			return result;
		}
		//-----------------------------------------------------------------------------------------
		public static float ComputeSegmentOrientation (Vector2 A, Vector2 B, bool inDegree = true)
		{
			// The angle is kept in radians so the folding below matches the radian constants, and
			// is converted only at the end.
			float result = ComputeVectorOrientation (B - A, false);
			// Quarter-turn folding puts the result in (-45, 45] degrees, so a segment, its reverse
			// and its perpendicular all give the same value. Example: 100 degrees drops by 90 to
			// 10, -120 rises to -30, and 180 drops twice to 0.
			while (result > quarterPI) {
				result -= halfPI;
			}
			while (result <= -quarterPI) {
				result += halfPI;
			}
			if (inDegree) {
				result *= Mathf.Rad2Deg;
			}
			return result;

		}
		//-----------------------------------------------------------------------------------------
		public static Vector2 CenterOfPoints (List<Vector2> LPnt)
		{
			int nbPoints = LPnt.Count;
			float x = 0.0f;
			float y = 0.0f;

			// An empty list makes invNb infinite while the sums stay zero, so both components come
			// out NaN.
			float invNb = 1.0f / (float)nbPoints;
			for (int i = 0; i < nbPoints; i++) {
				Vector2 cPnt = LPnt [i];
				x += cPnt.x;
				y += cPnt.y;
			}

			return new Vector2 (x * invNb, y * invNb);
		}




		//-----------------------------------------------------------------------------------------
		public static Vector2 CenterOfPoints<T> (List<T> LPnt) where T : IVector2Value
		{
			int nbPoints = LPnt.Count;
			float x = 0.0f;
			float y = 0.0f;

			float invNb = 1.0f / (float)nbPoints;
			for (int i = 0; i < nbPoints; i++) {
				Vector2 cPnt = LPnt [i].Value;
				x += cPnt.x;
				y += cPnt.y;
			}

			return new Vector2 (x * invNb, y * invNb);
		}



		//-----------------------------------------------------------------------------------------
		public static Vector2 CenterOfPoints (List<Vector2> LPnt, int from, int to)
		{
			float x = 0.0f;
			float y = 0.0f;

			// Averages LPnt[from] through LPnt[to - 1]; with to equal to from the count is zero
			// and the result is NaN, as in the full-list version.
			float invNb = 1.0f / (float)(to - from);
			for (int i = from; i < to; i++) {
				Vector2 cPnt = LPnt [i];
				x += cPnt.x;
				y += cPnt.y;
			}

			return new Vector2 (x * invNb, y * invNb);
		}



		//-----------------------------------------------------------------------------------------
		public static Vector2 CenterOfPoints<T> (List<T> LPnt, int from, int to) where T : IVector2Value
		{
			float x = 0.0f;
			float y = 0.0f;

			float invNb = 1.0f / (float)(to - from);
			for (int i = from; i < to; i++) {
				Vector2 cPnt = LPnt [i].Value;
				x += cPnt.x;
				y += cPnt.y;
			}

			return new Vector2 (x * invNb, y * invNb);
		}

		//-----------------------------------------------------------------------------------------
		public static Vector2 ScaleAndTranslate (Vector2 _originalPoint, Vector2 _oldCenter, Vector2 _newCenter, float _scale)
		{

			// Moves the point so _oldCenter lands on _newCenter, scales by _scale and mirrors y
			// about the centre. Example: point (3,5), old centre (1,1), new centre (0,0), scale 2
			// gives (4,-8).
			return new Vector2 (
				(_originalPoint.x - _oldCenter.x) * _scale + _newCenter.x,
				(_oldCenter.y - _originalPoint.y) * _scale + _newCenter.y
			);
		}


		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen (List<Vector2> LPnt, out Vector2 center, out float maxDiam, out float minDiam)
		{
			// maxDiam and minDiam are twice the eigenvalues of the unnormalised scatter matrix
			// [[Sxx,Sxy],[Sxy,Syy]]: avg is its trace and den the gap between the eigenvalues.
			// Example: points (-1,-1) and (1,1) give Sxx = Syy = 2 and Sxy = 2, so avg = 4, den =
			// 4, maxDiam = 8 and minDiam = 0. The sums are not divided by the count, so the values
			// grow with the number of points.
			int nbPoints = LPnt.Count;

			float sumX2 = 0.0f;
			float sumY2 = 0.0f;
			float sumXY = 0.0f;

			float avg, den;
			float xx = 0.0f;
			float yy = 0.0f;
			float xt, yt;

			// The centre is subtracted from every point, so the sums below are second moments
			// about the centre and describe the spread.
			center = CenterOfPoints (LPnt);
			xx = center.x;
			yy = center.y;

			for (int i = 0; i < nbPoints; i++) {
				Vector2 cPnt = LPnt [i];


				xt = cPnt.x - xx;
				yt = cPnt.y - yy;

				sumX2 += xt * xt;
				sumY2 += yt * yt;
				sumXY += xt * yt;

			}
			// Doubling the cross moment lets the square root below take (2 Sxy) squared, as the
			// eigenvalue formula needs.
			sumXY += sumXY;

			avg = sumX2 + sumY2;
			den = Mathf.Sqrt ((sumY2 - sumX2) * (sumY2 - sumX2) + sumXY * sumXY);

			// minDiam is zero when all points are collinear, and equals maxDiam when Sxx equals
			// Syy and Sxy is zero.
			maxDiam = avg + den;
			minDiam = avg - den;
		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen<T> (List<T> LPnt, out Vector2 center, out float maxDiam, out float minDiam) where T : IVector2Value
		{
			int nbPoints = LPnt.Count;

			float sumX2 = 0.0f;
			float sumY2 = 0.0f;
			float sumXY = 0.0f;

			float avg, den;
			float xx = 0.0f;
			float yy = 0.0f;
			float xt, yt;

			center = CenterOfPoints<T> (LPnt);
			xx = center.x;
			yy = center.y;

			for (int i = 0; i < nbPoints; i++) {

				Vector2 cPnt = LPnt [i].Value;
				xt = cPnt.x - xx;
				yt = cPnt.y - yy;

				sumX2 += xt * xt;
				sumY2 += yt * yt;
				sumXY += xt * yt;

			}
			sumXY += sumXY;

			avg = sumX2 + sumY2;
			den = Mathf.Sqrt ((sumY2 - sumX2) * (sumY2 - sumX2) + sumXY * sumXY);

			maxDiam = avg + den;
			minDiam = avg - den;
		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen (List<Vector2> LPnt, out float maxDiam, out float minDiam)
		{
			// Forwards to the overload that also returns the centre and discards it.
			Vector2 center;
			Points2DToEigen (LPnt, out center, out maxDiam, out minDiam);

		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen<T> (List<T> LPnt, out float maxDiam, out float minDiam) where T : IVector2Value
		{
			Vector2 center;
			Points2DToEigen<T> (LPnt, out center, out maxDiam, out minDiam);

		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen (List<Vector2> LPnt,
		                                    out Vector2 center,
		                                    out float maxDiam, out float minDiam,
		                                    out Vector2 maxDiamVector, out Vector2 minDiamVector)
		{
			// Adds unit directions for the two spreads. For an eigenvalue λ, (Sxy, λ - Sxx) is an
			// eigenvector; doubled it is (2 Sxy, Syy - Sxx ± den), the vectors built below.
			// Example: points (-1,-1) and (1,1) give temp = 0 and den = 4, so maxDiamVector is
			// (4,4), normalised to about (0.707, 0.707), and minDiamVector is (4,-4), about
			// (0.707, -0.707).
			int nbPoints = LPnt.Count;
			float sumX2 = 0.0f;
			float sumY2 = 0.0f;
			float sumXY = 0.0f;

			float avg, den, temp;
			float xx = 0.0f;
			float yy = 0.0f;
			float xt, yt;

			center = CenterOfPoints (LPnt);
			xx = center.x;
			yy = center.y;

			Vector2 cPnt;
			for (int i = 0; i < nbPoints; ++i) {
				cPnt = LPnt [i];

				xt = cPnt.x - xx;
				yt = cPnt.y - yy;

				sumX2 += xt * xt;
				sumY2 += yt * yt;
				sumXY += xt * yt;

			}
			sumXY += sumXY;


			avg = sumX2 + sumY2;
			temp = sumY2 - sumX2;
			den = Mathf.Sqrt (temp * temp + sumXY * sumXY);

			maxDiam = avg + den;
			minDiam = avg - den;

			// sumXY was already doubled, so X here is 2 Sxy. When all points lie on a line along
			// X, both components are zero and Normalize leaves the zero vector.
			maxDiamVector = new Vector2 (sumXY, temp + den);
			// For points all on a line along Y, temp equals den, so this vector is (0,0) and stays
			// zero after Normalize.
			minDiamVector = new Vector2 (sumXY, temp - den);

			maxDiamVector.Normalize ();
			minDiamVector.Normalize ();
		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen<T> (List<T> LPnt,
		                                       out Vector2 center,
		                                       out float maxDiam, out float minDiam,
		                                       out Vector2 maxDiamVector, out Vector2 minDiamVector) where T : IVector2Value
		{
			int nbPoints = LPnt.Count;
			float sumX2 = 0.0f;
			float sumY2 = 0.0f;
			float sumXY = 0.0f;

			float avg, den, temp;
			float xx = 0.0f;
			float yy = 0.0f;
			float xt, yt;

			center = CenterOfPoints<T> (LPnt);
			xx = center.x;
			yy = center.y;

			Vector2 cPnt;
			for (int i = 0; i < nbPoints; ++i) {
				cPnt = LPnt [i].Value;

				xt = cPnt.x - xx;
				yt = cPnt.y - yy;


				sumX2 += xt * xt;
				sumY2 += yt * yt;
				sumXY += xt * yt;

			}
			sumXY += sumXY;


			avg = sumX2 + sumY2;
			temp = sumY2 - sumX2;
			den = Mathf.Sqrt (temp * temp + sumXY * sumXY);

			maxDiam = avg + den;
			minDiam = avg - den;

			maxDiamVector = new Vector2 (sumXY, temp + den);
			minDiamVector = new Vector2 (sumXY, temp - den);

			maxDiamVector.Normalize ();
			minDiamVector.Normalize ();
		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen (List<Vector2> LPnt,
		                                    out float maxDiam, out float minDiam,
		                                    out Vector2 maxDiamVector, out Vector2 minDiamVector)
		{
			Vector2 center;
			Points2DToEigen (LPnt, out center, out maxDiam, out minDiam, out maxDiamVector, out minDiamVector);
		}

		//-----------------------------------------------------------------------------------------
		public static void Points2DToEigen<T> (List<T> LPnt,
		                                       out float maxDiam, out float minDiam,
		                                       out Vector2 maxDiamVector, out Vector2 minDiamVector) where T : IVector2Value
		{
			Vector2 center;
			Points2DToEigen<T> (LPnt, out center, out maxDiam, out minDiam, out maxDiamVector, out minDiamVector);
		}

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen(List<Vector2> LPnt, int from, int to, out Vector2 center, out float maxDiam, out float minDiam)
        {
            // Same moments as the full-list overload, limited to indices from through to - 1; the
            // centre comes from the same range, so it matches the points summed.
            float sumX2 = 0.0f;
            float sumY2 = 0.0f;
            float sumXY = 0.0f;

            float avg, den;
            float xx = 0.0f;
            float yy = 0.0f;
            float xt, yt;

            center = CenterOfPoints(LPnt, from, to);
            xx = center.x;
            yy = center.y;

            Vector2 cPnt;
            for (int i = from; i < to; i++)
            {
                cPnt = LPnt[i];


                xt = cPnt.x - xx;
                yt = cPnt.y - yy;

                sumX2 += xt * xt;
                sumY2 += yt * yt;
                sumXY += xt * yt;

            }
            sumXY += sumXY;

            avg = sumX2 + sumY2;
            den = Mathf.Sqrt((sumY2 - sumX2) * (sumY2 - sumX2) + sumXY * sumXY);

            maxDiam = avg + den;
            minDiam = avg - den;
        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen<T>(List<T> LPnt, int from, int to, out Vector2 center, out float maxDiam, out float minDiam) where T : IVector2Value
        {
            float sumX2 = 0.0f;
            float sumY2 = 0.0f;
            float sumXY = 0.0f;

            float avg, den;
            float xx = 0.0f;
            float yy = 0.0f;
            float xt, yt;

            center = CenterOfPoints<T>(LPnt, from, to);
            xx = center.x;
            yy = center.y;

            Vector2 cPnt;
            for (int i = from; i < to; i++)
            {
                cPnt = LPnt[i].Value;
                xt = cPnt.x - xx;
                yt = cPnt.y - yy;

                sumX2 += xt * xt;
                sumY2 += yt * yt;
                sumXY += xt * yt;

            }
            sumXY += sumXY;

            avg = sumX2 + sumY2;
            den = Mathf.Sqrt((sumY2 - sumX2) * (sumY2 - sumX2) + sumXY * sumXY);

            maxDiam = avg + den;
            minDiam = avg - den;
        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen(List<Vector2> LPnt, int from, int to, out float maxDiam, out float minDiam)
        {
            Vector2 center;
            Points2DToEigen(LPnt, from, to, out center, out maxDiam, out minDiam);

        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen<T>(List<T> LPnt, int from, int to, out float maxDiam, out float minDiam) where T : IVector2Value
        {
            Vector2 center;
            Points2DToEigen<T>(LPnt, from, to, out center, out maxDiam, out minDiam);

        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen(List<Vector2> LPnt, int from, int to,
                                            out Vector2 center,
                                            out float maxDiam, out float minDiam,
                                            out Vector2 maxDiamVector, out Vector2 minDiamVector)
        {
            // Range form of the direction-returning overload, with from inclusive and to
            // exclusive.
            float sumX2 = 0.0f;
            float sumY2 = 0.0f;
            float sumXY = 0.0f;

            float avg, den, temp;
            float xx = 0.0f;
            float yy = 0.0f;
            float xt, yt;

            center = CenterOfPoints(LPnt, from, to);
            xx = center.x;
            yy = center.y;

            Vector2 cPnt;
            for (int i = from; i < to; ++i)
            {
                cPnt = LPnt[i];

                xt = cPnt.x - xx;
                yt = cPnt.y - yy;

                sumX2 += xt * xt;
                sumY2 += yt * yt;
                sumXY += xt * yt;

            }
            sumXY += sumXY;


            avg = sumX2 + sumY2;
            temp = sumY2 - sumX2;
            den = Mathf.Sqrt(temp * temp + sumXY * sumXY);

            maxDiam = avg + den;
            minDiam = avg - den;

            maxDiamVector = new Vector2(sumXY, temp + den);
            minDiamVector = new Vector2(sumXY, temp - den);

            maxDiamVector.Normalize();
            minDiamVector.Normalize();
        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen<T>(List<T> LPnt, int from, int to,
                                                out Vector2 center,
                                                out float maxDiam, out float minDiam,
                                                out Vector2 maxDiamVector, out Vector2 minDiamVector) where T : IVector2Value
        {
            float sumX2 = 0.0f;
            float sumY2 = 0.0f;
            float sumXY = 0.0f;

            float avg, den, temp;
            float xx = 0.0f;
            float yy = 0.0f;
            float xt, yt;

            center = CenterOfPoints<T>(LPnt, from, to);
            xx = center.x;
            yy = center.y;

            Vector2 cPnt;
            for (int i = from; i < to; ++i)
            {
                cPnt = LPnt[i].Value;

                xt = cPnt.x - xx;
                yt = cPnt.y - yy;


                sumX2 += xt * xt;
                sumY2 += yt * yt;
                sumXY += xt * yt;

            }
            sumXY += sumXY;


            avg = sumX2 + sumY2;
            temp = sumY2 - sumX2;
            den = Mathf.Sqrt(temp * temp + sumXY * sumXY);

            maxDiam = avg + den;
            minDiam = avg - den;

            maxDiamVector = new Vector2(sumXY, temp + den);
            minDiamVector = new Vector2(sumXY, temp - den);

            maxDiamVector.Normalize();
            minDiamVector.Normalize();
        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen(List<Vector2> LPnt, int from, int to,
                                            out float maxDiam, out float minDiam,
                                            out Vector2 maxDiamVector, out Vector2 minDiamVector)
        {
            Vector2 center;
            Points2DToEigen(LPnt, from, to, out center, out maxDiam, out minDiam, out maxDiamVector, out minDiamVector);
        }

        //-----------------------------------------------------------------------------------------
        public static void Points2DToEigen<T>(List<T> LPnt, int from, int to,
                                                out float maxDiam, out float minDiam,
                                                out Vector2 maxDiamVector, out Vector2 minDiamVector) where T : IVector2Value
        {
            Vector2 center;
            Points2DToEigen<T>(LPnt, from, to, out center, out maxDiam, out minDiam, out maxDiamVector, out minDiamVector);
        }



        //-----------------------------------------------------------------------------------------
        static float InstantFirstDerivatePositionned (List<Vector2> LP, int at, int leftOffset, int rightOffset)
		{

			// Slope from the left point to the right one, rise over run in x. Equal x values
			// divide by zero and give an infinite or NaN slope. Both at + offset indices must
			// exist; InstantFirstDerivate and InstantSecondDerivate pick offsets that keep them
			// inside the list.
			Vector2 leftP = LP [at + leftOffset];
			Vector2 rightP = LP [at + rightOffset];

			return (rightP.y - leftP.y) / (rightP.x - leftP.x);
		}
		//-----------------------------------------------------------------------------------------
		public static float InstantFirstDerivate (List<Vector2> LP, int at)
		{
			// An index outside the list returns 0 instead of throwing.
			if (at < 0 || at > LP.Count - 1) { // Index Out of Bound
				return 0.0f;
			}
			// End points use one-sided differences, interior points the central difference over
			// their neighbours. Example with (0,0),(1,1),(2,4): at 0 gives 1, at 1 gives
			// (4-0)/(2-0) = 2, at 2 gives 3.
			if (at == 0) { // first point
				return InstantFirstDerivatePositionned (LP, at, 0, 1);
			}
			if (at == LP.Count - 1) { // last point
				return InstantFirstDerivatePositionned (LP, at, -1, 0);
			}
			return InstantFirstDerivatePositionned (LP, at, -1, 1);
		}


		//-----------------------------------------------------------------------------------------
		public static float InstantSecondDerivate (List<Vector2> LP, int at)
		{
			// A neighbour is needed on each side, so the two end points also return 0.
			if (at <= 0 || at >= LP.Count - 1) { // Index Out of Bound
				return 0.0f;
			}

			// The right slope minus the left slope, divided by half the x span of the neighbours,
			// gives a second derivative for unevenly spaced x. Example with (0,0),(1,1),(2,4):
			// slopes 1 and 3 over span 2 give 2*(3-1)/2 = 2, the second derivative of y = x².
			return 2 * (InstantFirstDerivatePositionned (LP, at, 0, 1) - InstantFirstDerivatePositionned (LP, at, -1, 0)) / (LP [at + 1].x - LP [at - 1].x);

		}



		//-----------------------------------------------------------------------------------------
		public static float InstantCurvature (List<Vector2> LP, int at)
		{
			if (at <= 0 || at >= LP.Count - 1) { // Index Out of Bound
				return 0.0f;
			}

			Vector2 A = LP [at - 1];
			Vector2 B = LP [at];
			Vector2 C = LP [at + 1];

			Vector2 BA = B - A;
			Vector2 BC = B - C;


			// Any dot product above -0.99999 returns float.MaxValue; this includes a right angle
			// at B and any sharper turn, where the dot is zero or positive.
			if (Vector2.Dot (BA, BC) > -0.99999f) {//             abs(BA) isn't collinear to BC
				return float.MaxValue;
			}

			// Curvature is the inverse of the circumradius, taken as B's distance to the
			// circumcentre. Example: (-3,4),(0,5),(3,4) give a dot of -8, circumcentre (0,0) and
			// radius 5, so 0.2.
			return 1.0f / (B - CircumCenterOfTriangle (A, B, C)).magnitude;
		}

		//-----------------------------------------------------------------------------------------
		public static bool IsCurvedEnoughAt (List<Vector2> LP, int at, float threshold)
		{
			if (at <= 0 || at >= LP.Count - 1) { // Index Out of Bound
				return false;
			}

			Vector2 A = LP [at - 1];
			Vector2 B = LP [at];
			Vector2 C = LP [at + 1];

			Vector2 BA = B - A;
			Vector2 BC = B - C;


			// Same early branch as InstantCurvature, which here counts as curved enough.
			if (Vector2.Dot (BA, BC) > -0.99999f) {  // abs(BA) isn't collinear to BC
				return true;
			}

			// A squared radius times threshold squared below 1 means 1/radius exceeds |threshold|.
			// Example: radius 5 gives 25; threshold 0.1 gives 0.25, so true, while threshold 0.3
			// gives 2.25, so false.
			return (B - CircumCenterOfTriangle (A, B, C)).sqrMagnitude * threshold * threshold < 1.0f;	//		sqrMagnitude, rather than magnitude to optimize computing
		}

		//-----------------------------------------------------------------------------------------
		public static int GetMaxCurvaturePoint (List<Vector2> LP, int startSearch, int endSearch, out float curvature)
		{

			// Needs at least three points, startSearch through endSearch, all inside the list;
			// otherwise curvature is 0 and -1 is returned.
			if (startSearch < 0 || endSearch >= LP.Count || startSearch > endSearch - 2) //    All three        coordinates of a triangle must exist
			{ // Index Out of Bound
				curvature = 0.0f;
				return -1;
			}
			// Keeps the triangle with the smallest squared circumradius, which is the largest
			// curvature; the strict comparison keeps the earliest on ties. A collinear triple
			// gives a non-finite distance that never passes the test.
			int pntToRtn = -1;
			float currentCR = float.MaxValue;
			float d;
			Vector2 pnt;
			// The loop runs up to endSearch - 2, so the last triangle ends at endSearch and the
			// loop runs at least once.
			for (int index = startSearch; index <= endSearch - 2; index++) {
				pnt = LP [index + 1];
				d = (pnt - CircumCenterOfTriangle (LP [index], pnt, LP [index + 2])).sqrMagnitude;
				if (d < currentCR) {
					currentCR = d;
					pntToRtn = index;
				}
			}

			// Recomputes the winning circle to report 1/radius instead of the squared distance
			// kept in the loop.
			curvature = 1.0f / (LP [pntToRtn + 1] - CircumCenterOfTriangle (LP [pntToRtn], LP [pntToRtn + 1], LP [pntToRtn + 2])).magnitude;


			// Returns the middle point of the winning triangle rather than its first index.
			// Example: startSearch 3 and endSearch 5 test only (3,4,5) and return 4.
			return pntToRtn + 1;
		}

		//-----------------------------------------------------------------------------------------
		public static int GetMaxCurvaturePoint (List<Vector2> LP, int startSearch, int endSearch)
		{

			// Same search without the curvature value; an invalid range returns -1.
			if (startSearch < 0 || endSearch >= LP.Count || startSearch > endSearch - 2) //    All three        coordinates of a triangle must exist
			{ // Index Out of Bound
				return -1;
			}
			int pntToRtn = -1;
			float currentCR = float.MaxValue;
			float d;
			Vector2 pnt;
			for (int index = startSearch; index <= endSearch - 2; index++) {
				pnt = LP [index + 1];
				d = (pnt - CircumCenterOfTriangle (LP [index], pnt, LP [index + 2])).sqrMagnitude;
				if (d < currentCR) {
					currentCR = d;
					pntToRtn = index;
				}
			}
			// If every triple is collinear, pntToRtn stays -1 and 0 is returned.
			return pntToRtn + 1;
		}






		//-----------------------------------------------------------------------------------------
		public static float Det (Vector2 v1, Vector2 v2)
		{
			// 2D cross product, the signed area of the parallelogram on v1 and v2; it is positive
			// when v2 lies counterclockwise from v1. Example: (1,0) and (0,1) give 1.
			return (v1.x * v2.y - v1.y * v2.x);
		}

		//-----------------------------------------------------------------------------------------
		public static float Det (Vector3 v1, Vector3 v2, Vector3 v3)
		{
			// 3x3 determinant with v1, v2 and v3 as rows, written out as the six Sarrus terms;
			// identity rows give 1.
			return v1.x * v2.y * v3.z + v1.z * v2.x * v3.y + v1.y * v2.z * v3.x - (v1.z * v2.y * v3.x + v1.y * v2.x * v3.z + v1.x * v2.z * v3.y);
		}


		//-----------------------------------------------------------------------------------------
		public static Vector2 CircumCenterOfTriangle (Vector2 A, Vector2 B, Vector2 C)
		{

			// Perpendiculars of the three edges, each paired below with the squared length of the
			// opposite vertex.
			Vector2 t1 = (C - B).Orthogonal ();
			Vector2 t2 = (A - C).Orthogonal ();
			Vector2 t3 = (B - A).Orthogonal ();

			// The denominator is four times the signed triangle area, so collinear points make it
			// zero and the result non-finite. Example: for (-3,4),(0,5),(3,4) the numerator sums
			// to (0,0) and the denominator to -12, giving (0,0).
			return (A.sqrMagnitude * t1 + B.sqrMagnitude * t2 + C.sqrMagnitude * t3) / (2.0f * (A.x * t1.x + B.x * t2.x + C.x * t3.x));

		}


		//-----------------------------------------------------------------------------------------
		public static float LengthOfCurve (List<Vector2> LP)
		{

			// Sums straight-line distances between consecutive points. The list needs at least one
			// point, and a single point gives 0. Each Vector2 widens to a Vector3 with z = 0, so
			// the distance is the 2D one.
			float length = 0.0f;
			Vector2 lastPnt = LP [0];
			Vector2 curPnt;
			for (int index = 1; index < LP.Count; index++) {
				curPnt = LP [index];
				length += Vector3.Distance (lastPnt, curPnt);
				lastPnt = curPnt;
			}

			return length;
		}


		//-----------------------------------------------------------------------------------------
		public static float LengthOfCurve (List<Vector2> LP, int from, int to)
		{

			// Covers points from through to - 1, so to is exclusive like the other range helpers;
			// LP[from] must exist even when the loop does not run.
			float length = 0.0f;
			Vector2 lastPnt = LP [from];
			Vector2 curPnt;
			for (int index = from + 1; index < to; index++) {
				curPnt = LP [index];
				length += Vector3.Distance (lastPnt, curPnt);
				lastPnt = curPnt;
			}

			return length;
		}

	}

}

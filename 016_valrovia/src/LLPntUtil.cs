using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Geometry helpers on point lists and lists of point lists; every overload has a Vector2 form and
/// an IVec2 form that reads through Vec2.
/// </summary>
public static class LLPntUtil
{
	/// <summary>
	/// An empty list gives 1/0, so the result is infinity times zero, NaN.
	/// </summary>
	public static Vector2 CenterOfLPoints(List<Vector2> LPnt)
	{
		int count = LPnt.Count;
		float V1 = 0;
		float V2 = 0;
		float one_over_count = 1f/count;
		for (int i = 0; i < count; i++)
		{
			Vector2 Pnt = LPnt[i];
			V1 += Pnt.x;
			V2 += Pnt.y;
		}
		return new Vector2(V1*one_over_count,V2*one_over_count);
	}

	public static Vector2 CenterOfLPoints<T>(List<T> LPnt) where T : IVec2
	{
		int count = LPnt.Count;
		float V1 = 0;
		float V2 = 0;
		float one_over_count = 1f / count;
		for (int i = 0; i < count; i++)
		{
			Vector2 Pnt = LPnt[i].Vec2;
			V1 += Pnt.x;
			V2 += Pnt.y;
		}
		return new Vector2(V1 * one_over_count, V2 * one_over_count);
	}

	/// <summary>
	/// Averages indices from inclusive to exclusive; from equal to to divides by zero.
	/// </summary>
	public static Vector2 CenterOfLPoints(List<Vector2> LPnt,int from ,int to)
	{
		float V1 = 0;
		float V2 = 0;
		float one_over_count = 1f/ (to - from);
		for (int i = from; i < to; i++)
		{
			Vector2 Pnt = LPnt[i];
			V1 += Pnt.x;
			V2 += Pnt.y;
		}
		return new Vector2(V1 * one_over_count, V2 * one_over_count);
	}

	public static Vector2 CenterOfLPoints<T>(List<T> LPnt, int from, int to) where T:IVec2
	{
		float V1 = 0;
		float V2 = 0;
		float one_over_count = 1f / (to - from);
		for (int i = from; i < to; i++)
		{
			Vector2 Pnt = LPnt[i].Vec2;
			V1 += Pnt.x;
			V2 += Pnt.y;
		}
		return new Vector2(V1 * one_over_count, V2 * one_over_count);
	}

	/// Returns the center of the LLP, but also sets the maximum width of the box defined by the LLP
	/// Loop over all the List of List of Points and register minimum and maximum x and y to get minimum width and height
	/// By doing so you get the center of the LLP and the characteristic With of the LLP
	public static Vector2 CenterAndSizeOfLLPoints(List<List<Vector2>> _LLP, out float _MaxWidth)
	{
		// Only the first stroke is checked for emptiness; later empty strokes are simply skipped.
		if (_LLP.Count == 0 || _LLP[0].Count == 0)
		{
			_MaxWidth = 0;
			return Vector2.zero;
		}

		// Target result to find is an approximation of the top left and bottom right of the points.
		// These are initialized as the very first point, to be updated bellow.
		Vector2 P = _LLP[0][0];
		float MinX = P.x;
		float MaxX = P.x;
		float MinY = P.y;
		float MaxY = P.y;
		int nb_pts = 0;

		// For all the LP in the given LLP, loop over all the points and register max/min per axe.
		// Result is the bounding rectangle of the given Points
		for (int i = 0; i < _LLP.Count; i++)
		{
			List<Vector2> LP = _LLP[i];
			nb_pts += LP.Count;
			for (int j = 0; j < LP.Count; j++)
			{
				Vector2 C = LP[j];
				// The else is only valid because min and max start at the same first point, so one
				// value cannot raise the max and lower the min at once.
				if (C.x < MinX)						MinX = C.x;
				else if (C.x > MaxX)			MaxX = C.x;
				if (C.y < MinY)						MinY = C.y;
				else if (C.y > MaxY)			MaxY = C.y;
			}
		}

		// This rectangle has a Width and an Height. Return the maximum of these two values
		_MaxWidth = Mathf.Max(Mathf.Abs(MaxX - MinX),Mathf.Abs(MaxY - MinY));

		// return the center of this planar box.
		return new Vector2((MaxX+MinX)*0.5f,(MaxY+MinY)*0.5f);
	}

	public static Vector2 CenterAndSizeOfLLPoints<T>(List<List<T>> _LLP, out float _MaxWidth) where T : IVec2
	{
		if (_LLP.Count == 0 || _LLP[0].Count == 0)
		{
			_MaxWidth = 0;
			return Vector2.zero;
		}

		// Target result to find is an approximation of the top left and bottom right of the points.
		// These are initialized as the very first point, to be updated bellow.
		Vector2 P = _LLP[0][0].Vec2;
		float MinX = P.x;
		float MaxX = P.x;
		float MinY = P.y;
		float MaxY = P.y;
		int nb_pts = 0;

		// For all the LP in the given LLP, loop over all the points and register max/min per axe.
		// Result is the bounding rectangle of the given Points
		for (int i = 0; i < _LLP.Count; i++)
		{
			List<T> LP = _LLP[i];
			nb_pts += LP.Count;
			for (int j = 0; j < LP.Count; j++)
			{
				Vector2 C = LP[j].Vec2;
				if (C.x < MinX) MinX = C.x;
				else if (C.x > MaxX) MaxX = C.x;
				if (C.y < MinY) MinY = C.y;
				else if (C.y > MaxY) MaxY = C.y;
			}
		}

		// This rectangle has a Width and an Height. Return the maximum of these two values
		_MaxWidth = Mathf.Max(Mathf.Abs(MaxX - MinX), Mathf.Abs(MaxY - MinY));

		// return the center of this planar box.
		return new Vector2((MaxX + MinX) * 0.5f, (MaxY + MinY) * 0.5f);
	}

	public static Vector2 TranslateAndRescaleCoordinateSystem(Vector2 _OriginalPoint,Vector2 _OldCenter, Vector2 _NewCenter,float _Scale)
	{
		// Just like Computer graphic, I translate your input point into a system... whose origin is in the center of your desired new coordinate system
		// the scale it all the same..
		// and now translate the origin of this coordinate system into the target center.
		return new Vector2((_OriginalPoint.x - _OldCenter.x) * _Scale + _NewCenter.x ,
												(_OriginalPoint.y - _OldCenter.y) * _Scale + _NewCenter.y);
	}

	/// <summary>
	/// Moves the points so their box is centred on the origin and its larger side equals NewSize; a
	/// single point or all identical points make globalMax zero and the scale infinite.
	/// </summary>
	public static void ResizeAndCenterLLP(ref List<List<Vector2>> _LLP, float _NewSize)
	{
		// initial center (make it the full set of point center) and max
		float globalMax;
		Vector2 PointsCenter = CenterAndSizeOfLLPoints(_LLP,out globalMax);
		Vector2 ScreenCenter = Vector2.zero;
		
		for (int i = 0; i < _LLP.Count; i++)
		{
			List<Vector2> LP = _LLP[i];
			for (int j = 0; j < LP.Count; j++)
			{
				LP[j] = TranslateAndRescaleCoordinateSystem(new Vector2(LP[j].x,LP[j].y),PointsCenter,ScreenCenter,_NewSize / globalMax);
			}
		}
	}

	public static void ResizeAndCenterLLP<T>(ref List<List<T>> _LLP, float _NewSize) where T : IVec2
	{
		// initial center (make it the full set of point center) and max
		float globalMax;
		Vector2 PointsCenter = CenterAndSizeOfLLPoints<T>(_LLP, out globalMax);
		Vector2 ScreenCenter = Vector2.zero;

		for (int i = 0; i < _LLP.Count; i++)
		{
			List<T> LP = _LLP[i];
			for (int j = 0; j < LP.Count; j++)
			{
				// Pnt is a copy when T is a struct, so the write to Vec2 reaches the list only
				// when T is a reference type.
				T Pnt = LP[j];
				Pnt.Vec2 = TranslateAndRescaleCoordinateSystem(LP[j].Vec2, PointsCenter, ScreenCenter, _NewSize / globalMax);
			}
		}
	}

	/// <summary>
	/// Throws when the outer or first inner list is empty, unlike CenterAndSizeOfLLPoints.
	/// </summary>
	public static Rect GetBoundingBox(List<List<Vector2>> _LLP)
	{
		// Target result to find is an approximation of the top left and bottom right of the points.
		// These are initialized as the very first point, to be updated bellow.
		Vector2 P = _LLP[0][0];
		float MinX = P.x;
		float MaxX = P.x;
		float MinY = P.y;
		float MaxY = P.y;

		foreach (List<Vector2> LP in _LLP) 
		{
			foreach (Vector2 C in LP)
			{
				if (C.x < MinX)						MinX = C.x;
				else if (C.x > MaxX)			MaxX = C.x;
				if (C.y < MinY)						MinY = C.y;
				else if (C.y > MaxY)			MaxY = C.y;
			}
		}

		// Return the bounding rectangle of the given points
		return new Rect(MinX,MinY,MaxX-MinX,MaxY-MinY);
	}

	public static Rect GetBoundingBox<T>(List<List<T>> _LLP) where T : IVec2
	{
		// Target result to find is an approximation of the top left and bottom right of the points.
		// These are initialized as the very first point, to be updated bellow.
		IVec2 P = _LLP[0][0];
		float MinX = P.Vec2.x;
		float MaxX = P.Vec2.x;
		float MinY = P.Vec2.y;
		float MaxY = P.Vec2.y;

		foreach (List<T> LP in _LLP)
		{
			foreach (T C in LP)
			{
				if (C.Vec2.x < MinX) MinX = C.Vec2.x;
				else if (C.Vec2.x > MaxX) MaxX = C.Vec2.x;
				if (C.Vec2.y < MinY) MinY = C.Vec2.y;
				else if (C.Vec2.y > MaxY) MaxY = C.Vec2.y;
			}
		}

		// Return the bounding rectangle of the given points
		return new Rect(MinX, MinY, MaxX - MinX, MaxY - MinY);
	}

	// ref : http://mathworld.wolfram.com/LeastSquaresFitting.html
	public static bool LeastSquare(List<Vector2> _LPnt,out float _A,out float _B)
	{
		if (_LPnt.Count == 0)
		{
			_A = _B = 0;
			return false;
		}
		Vector2 TriV;
		TriV = new Vector2();
		for (int i = 0; i < _LPnt.Count; i++)
		{
			TriV +=_LPnt[i];
		}
		TriV/=_LPnt.Count;
		float TriP = 0,TriS = 0;
		for (int i = 0; i < _LPnt.Count; i++)
		{
			Vector2 Vec = _LPnt[i];
			float tempX = Vec.x - TriV.x;
			TriP += tempX*(Vec.y - TriV.y);
			TriS += tempX*tempX;
		}
		// All x equal means a vertical line that y = A x + B cannot express; the true return flags
		// this case, and false is returned both for an empty list and for a normal fit.
		if (TriS == 0)
		{
			_A = _B = 0;
			return true;
		}
		_A = TriP/TriS;
		_B = TriV.y - _A * TriV.x;
		return false;
	}

	// ref : http://mathworld.wolfram.com/LeastSquaresFitting.html
	public static bool LeastSquare(List<Vector2> _LPnt,out float _A,out float _B,out List<Vector2> _LRegressedPnt)
	{
		_LRegressedPnt = new List<Vector2>();
		if (_LPnt.Count == 0)
		{
			_A = _B = 0;
			return false;
		}
		Vector2 TriV;
		TriV = new Vector2();
		for (int i = 0; i < _LPnt.Count; i++)
		{
			TriV +=_LPnt[i];
		}
		TriV/=_LPnt.Count;
		float TriP = 0,TriS = 0;
		float MinX = float.MaxValue,MaxX = float.MinValue;
		for (int i = 0; i < _LPnt.Count; i++)
		{
			Vector2 Vec = _LPnt[i];
			float tempX = Vec.x - TriV.x;
			TriP += tempX*(Vec.y - TriV.y);
			TriS += tempX*tempX;
			if (Vec.x > MaxX)
				MaxX = Vec.x;
			if (Vec.x < MinX)
				MinX = Vec.x;
		}
		if (TriS == 0)
		{
			_A = _B = 0;
			for (int i = 0; i < _LPnt.Count; i++)
			{
				// For the vertical case each point keeps its x and takes the mean y.
				_LRegressedPnt.Add(new Vector2(_LPnt[i].x,TriV.y));
			}
			return true;
		}
		_A = TriP/TriS;
		_B = TriV.y - _A * TriV.x;

		float DX = MaxX-MinX;
		// The segment reaches one x range on each side of the mean, so projecting points onto it
		// is not clamped for input points.
		float tempBZ = TriV.x + DX;
		Vector2 BZ1 = new Vector2(tempBZ,tempBZ*_A+_B);
		tempBZ = TriV.x - DX;
		Vector2 BZ2 = new Vector2(tempBZ,tempBZ*_A+_B);

		for (int i = 0; i < _LPnt.Count; i++)
		{
			_LRegressedPnt.Add(FindClosestPntInSegment2D(_LPnt[i],BZ1,BZ2));
		}
		return false;
	}

	public static void LeastSquare(List<Vector2> _LPnt,out List<Vector2> _LRegressedPnt)
	{
		_LRegressedPnt = new List<Vector2>();
		if (_LPnt.Count == 0)
		{
			return ;
		}
		Vector2 TriV;
		TriV = new Vector2();
		for (int i = 0; i < _LPnt.Count; i++)
		{
			TriV +=_LPnt[i];
		}
		TriV/=_LPnt.Count;
		float TriP = 0,TriS = 0;
		float MinX = float.MaxValue,MaxX = float.MinValue;
		for (int i = 0; i < _LPnt.Count; i++)
		{
			Vector2 Vec = _LPnt[i];
			float tempX = Vec.x - TriV.x;
			TriP += tempX*(Vec.y - TriV.y);
			TriS += tempX*tempX;
			if (Vec.x > MaxX)
				MaxX = Vec.x;
			if (Vec.x < MinX)
				MinX = Vec.x;
		}
		if (TriS == 0)
		{
			for (int i = 0; i < _LPnt.Count; i++)
			{
				_LRegressedPnt.Add(new Vector2(_LPnt[i].x,TriV.y));
			}
			return ;
		}

		float _A = TriP/TriS;
		float _B = TriV.y - _A * TriV.x;

		float DX = MaxX-MinX;
		float tempBZ = TriV.x + DX;
		Vector2 BZ1 = new Vector2(tempBZ,tempBZ*_A+_B);
		tempBZ = TriV.x - DX;
		Vector2 BZ2 = new Vector2(tempBZ,tempBZ*_A+_B);
		
		for (int i = 0; i < _LPnt.Count; i++)
		{
			_LRegressedPnt.Add(FindClosestPntInSegment2D(_LPnt[i],BZ1,BZ2));
		}
	}
	
	/***************************************
	 * 
	 * 	PRIVATE
	 * 
	 **************************************/

	private static Vector2 FindClosestPntInSegment2D(Vector2 _pt,Vector2 _p1, Vector2 _p2)
	{
		float dx = _p2.x - _p1.x;
		float dy = _p2.y - _p1.y;
		// Degenerate segment; returning an endpoint avoids division by zero below.
		if ((dx == 0) && (dy == 0))
		{
			// It's a point not a line segment.
			return _p1;
		}
		
		// Calculate the t that minimizes the distance.
		float t = ((_pt.x - _p1.x) * dx + (_pt.y - _p1.y) * dy) /
			(dx * dx + dy * dy);
		
		// See if this represents one of the segment's
		// end points or a point in the middle.
		if (t < 0)
		{
			return _p1;
		}
		else if (t > 1)
		{
			return _p2;
		}
		else
		{
			return new Vector2(_p1.x + t * dx, _p1.y + t * dy);
		}
	}

}

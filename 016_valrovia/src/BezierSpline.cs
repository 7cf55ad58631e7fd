/*
 * Draws a chain of cubic Bézier curves through a LineRenderer, taking control points in groups
 * where each curve shares its last point with the next: points 0–3 form the first curve, 3–6 the
 * second, and so on. Start caches the curve count, and DrawCurve samples each curve and returns a
 * point from the middle of the line.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class BezierSpline : MonoBehaviour
{
	public Transform[] controlPoints;
	public LineRenderer lineRenderer;
	
	private int curveCount;
	private int layerOrder;
	private int SEGMENT_COUNT = 100;

	void Start()
	{
		if (!lineRenderer)
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		lineRenderer.sortingLayerID = layerOrder;
		// Each extra curve needs three new points: 7 points give 7 / 3 = 2 curves.
		curveCount = controlPoints.Length / 3;
	}
	
	/// <returns> the mean point of the curve </returns>
	public Vector3 DrawCurve()
	{
		for (int i = 0; i < curveCount; i++)
		{
			// Starting at j = 1 skips t = 0, so 100 samples per curve fill the line positions
			// contiguously.
			for (int j = 1; j <= SEGMENT_COUNT; j++)
			{
				float t = j / (float)SEGMENT_COUNT;
				int nodeIndex = i * 3;

				Vector3 pixel = CalculateCubicBezierPoint(t, 
															controlPoints[nodeIndex].position,
															controlPoints[nodeIndex + 1].position,
															controlPoints[nodeIndex + 2].position,
															controlPoints[nodeIndex + 3].position);
				lineRenderer.positionCount = (((i * SEGMENT_COUNT) + j));
				lineRenderer.SetPosition((i * SEGMENT_COUNT) + (j - 1), pixel);
			}
		}
		
		if (lineRenderer.positionCount >= 1)
		{
			// The index rounds positionCount / 2, so 200 positions give index 100.
			return (lineRenderer.GetPosition(Mathf.RoundToInt(lineRenderer.positionCount / 2f)));
		}
		
		return Vector3.zero;
	}
	
	public void Clear()
	{
		lineRenderer.positionCount = 0;
	}

	private Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		float u = 1 - t;
		float tt = t * t;
		float uu = u * u;
		float uuu = uu * u;
		float ttt = tt * t;

		return (uuu * p0) + (3 * uu * t * p1) + (3 * u * tt * p2) + (ttt * p3);
	}

	public void SetColor(Color _color)
	{
		lineRenderer.startColor = _color;
		lineRenderer.endColor = _color;
	}

	public void SetTickness(float _tickness)
	{
		lineRenderer.startWidth = _tickness;
		lineRenderer.endWidth = _tickness;
	}
}

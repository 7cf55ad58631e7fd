/*
 * Gives a GameObject a RectTransform, reusing one it already has, and places it under a parent.
 * Anchors and pivot come from named presets: the two switches turn the preset enums into
 * normalized vectors and overwrite the custom arguments. After parenting, local position is set to
 * zero and scale to one. Size, offsets and rotation keep their current values.
 */
using UnityEngine;

public static class RectTransformExtension
{
	/// <summary>
	/// The custom vectors default to (0,0). They reach the RectTransform only when anchorType or
	/// pivotType holds a value that no case below handles.
	/// </summary>
	public static RectTransform AddRectransform (this GameObject thisGO, RectTransform parent = null, RectTransformAnchorPosition anchorType = RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition pivotType = RectTransformPivotPosition.MiddleMiddle, Vector2 customPivot = new Vector2(), Vector2 customAnchorMin = new Vector2(), Vector2 customAnchorMax = new Vector2())
	{
		switch (anchorType)
		{
			// Point presets put anchorMin and anchorMax on the same spot, so the element keeps a
			// fixed size; TopLeft pins both to (0,1), the top-left corner of the parent.
			case RectTransformAnchorPosition.TopLeft:
				customAnchorMax = new Vector2(0f, 1f);
				customAnchorMin = customAnchorMax;
				break;
			case RectTransformAnchorPosition.TopMiddle:
				customAnchorMax = new Vector2(0.5f, 1f);
				customAnchorMin = customAnchorMax;
				break;
			case RectTransformAnchorPosition.TopRight:
				customAnchorMax = new Vector2(1f, 1f);
				customAnchorMin = customAnchorMax;
				break;

			case RectTransformAnchorPosition.MiddleLeft:
				customAnchorMax = new Vector2(0f, 0.5f);
				customAnchorMin = customAnchorMax;
				break;
			case RectTransformAnchorPosition.MiddleMiddle:
				customAnchorMax = new Vector2(0.5f, 0.5f);
				customAnchorMin = customAnchorMax;
				break;
			case RectTransformAnchorPosition.MiddleRight:
				customAnchorMax = new Vector2(1f, 0.5f);
				customAnchorMin = customAnchorMax;
				break;

			case RectTransformAnchorPosition.BottomLeft:
				customAnchorMax = new Vector2(0f, 0f);
				customAnchorMin = customAnchorMax;
				break;
			case RectTransformAnchorPosition.BottomMiddle:
				customAnchorMax = new Vector2(0.5f, 0f);
				customAnchorMin = customAnchorMax;
				break;
			case RectTransformAnchorPosition.BottomRight:
				customAnchorMax = new Vector2(1f, 0f);
				customAnchorMin = customAnchorMax;
				break;

			// Stretch presets spread the anchors along an edge or axis, so the element resizes
			// with its parent; StretchTopCorners spans x from 0 to 1 at y = 1, the full width of
			// the top edge.
			case RectTransformAnchorPosition.StretchTopCorners:
				customAnchorMin = new Vector2(0f, 1f);
				customAnchorMax = new Vector2(1f, 1f);
				break;
			case RectTransformAnchorPosition.StretchHorizontalMiddles:
				customAnchorMin = new Vector2(0f, 0.5f);
				customAnchorMax = new Vector2(1f, 0.5f);
				break;
			case RectTransformAnchorPosition.StretchBottomCorners:
				customAnchorMin = new Vector2(0f, 0f);
				customAnchorMax = new Vector2(1f, 0f);
				break;

			case RectTransformAnchorPosition.StretchLeftCorners:
				customAnchorMin = new Vector2(0f, 0f);
				customAnchorMax = new Vector2(0f, 1f);
				break;
			case RectTransformAnchorPosition.StretchVerticalMiddles:
				customAnchorMin = new Vector2(0.5f, 0f);
				customAnchorMax = new Vector2(0.5f, 1f);
				break;
			case RectTransformAnchorPosition.StretchRightCorners:
				customAnchorMin = new Vector2(1f, 0f);
				customAnchorMax = new Vector2(1f, 1f);
				break;
			// The default preset covers the whole parent, with min at (0,0) and max at (1,1).
			case RectTransformAnchorPosition.StretchFourCorners:
				customAnchorMin = new Vector2(0f, 0f);
				customAnchorMax = new Vector2(1f, 1f);
				break;

		}
		// Pivot presets use the same coordinates as the anchors, where (0,0) is bottom-left and
		// (1,1) is top-right.
		switch (pivotType)
		{
			case RectTransformPivotPosition.TopLeft:
				customPivot = new Vector2(0f, 1f);
				break;
			case RectTransformPivotPosition.TopMiddle:
				customPivot = new Vector2(0.5f, 1f);
				break;
			case RectTransformPivotPosition.TopRight:
				customPivot = new Vector2(1f, 1f);
				break;

			case RectTransformPivotPosition.MiddleLeft:
				customPivot = new Vector2(0f, 0.5f);
				break;
			case RectTransformPivotPosition.MiddleMiddle:
				customPivot = new Vector2(0.5f, 0.5f);
				break;
			case RectTransformPivotPosition.MiddleRight:
				customPivot = new Vector2(1f, 0.5f);
				break;

			case RectTransformPivotPosition.BottomLeft:
				customPivot = new Vector2(0f, 0f);
				break;
			case RectTransformPivotPosition.BottomMiddle:
				customPivot = new Vector2(0.5f, 0f);
				break;
			case RectTransformPivotPosition.BottomRight:
				customPivot = new Vector2(1f, 0f);
				break;
		}

		RectTransform thisRT = thisGO.GetComponent<RectTransform>();

		// After adding, the RectTransform becomes the default placement for UI elements (0.5 dimensions on all anchors and pivot)
		if (thisRT == null)
			thisRT = thisGO.AddComponent<RectTransform>();

		// SetParent keeps the world position by default, so the local position and scale are reset
		// after it. A null parent moves the object to the scene root.
		thisRT.SetParent(parent);
		thisRT.anchorMax = customAnchorMax;
		thisRT.anchorMin = customAnchorMin;
		thisRT.pivot = customPivot;

		thisRT.localPosition = Vector3.zero;
		thisRT.localScale = Vector3.one;

		return thisRT;
	}
    
}

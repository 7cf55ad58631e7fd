using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard.Extentions
{
	/// <summary>
	/// The rubber band's UI polyline: a growable list of points (local coordinates) drawn LineThickness wide.
	/// </summary>
	public class UILineRenderer : MaskableGraphic
	{
		public float LineThickness = 2f;
		public List<Vector2> Points = new List<Vector2>();

		public void SetPosition(int index, Vector2 position)
		{
			Points[index] = position;
			SetVerticesDirty();
		}
	}
}

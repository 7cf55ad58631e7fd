/*
 * Default drawing area: a one-unit square centred on the origin, and SetTexture does nothing.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
	public class BitmapDrawingAreaBase : MonoBehaviour, IBitmapDrawingArea
	{
		public virtual Vector2 center => default(Vector2);

		/// <summary>
		/// Equals center minus half of size.
		/// </summary>
		public virtual Vector2 bottomLeft => -Vector2.one / 2;

		public virtual Vector2 size => Vector2.one;

		public virtual void SetTexture(Texture textureImageToDraw) {}

	}
}

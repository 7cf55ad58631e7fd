using UnityEngine;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
	/// <summary>
	/// A drawing area for the BitmapDrawing package that uses a meshrenderer.
	/// </summary>
	public class BitmapDrawingAreaMeshRenderer : BitmapDrawingAreaBase, IBitmapDrawingArea
	{
		[SerializeField] private MeshRenderer areaRenderer;


		/// <summary>
		/// World-space bounds, read on every access so a moved or scaled renderer is tracked.
		/// </summary>
		public override Vector2 center => areaRenderer.bounds.center;
		public override Vector2 bottomLeft => areaRenderer.bounds.min;
		public override Vector2 size => areaRenderer.bounds.size;


		public override void SetTexture(Texture textureImageToDraw)
		{
			// Reading .material creates a per-renderer copy, leaving the shared material
			// untouched.
			areaRenderer.material.mainTexture = textureImageToDraw;
		}

		private void OnDestroy()
		{
			// Accessing the renderer's material created an instance, so remove it when not needed
			Destroy(areaRenderer.material);
		}

	}
}

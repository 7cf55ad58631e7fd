using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
	/// <summary>
	/// A drawing area for the BitmapDrawing package that uses a Unity uGUI RawImage.
	/// </summary>
	public class BitmapDrawingAreaRawImage : BitmapDrawingAreaBase, IBitmapDrawingArea
	{
		[SerializeField] private RawImage rawImage;

		private Camera mainCamera;
		private Vector3[] corners;


		private void Awake()
		{
			mainCamera = Camera.main;
			// Corners are recomputed in each getter too, so this first call only fills the array.
			UpdateCorners();
		}

		private void UpdateCorners()
		{
			corners = new Vector3[4];
			rawImage.rectTransform.GetWorldCorners(corners);
		}

		/// <summary>
		/// Corners come in the order bottom-left, top-left, top-right, bottom-right; 0 and 2 are
		/// opposite.
		/// </summary>
		public override Vector2 center
		{
			get
			{
				UpdateCorners();
				return (Vector2) (corners[0] + corners[2]) / 2;
			}
		}

		public override Vector2 bottomLeft
		{
			get
			{
				UpdateCorners();
				return corners[0];
			}
		}

		public override Vector2 size
		{
			get
			{
				UpdateCorners();
				return new Vector2(corners[2].x - corners[0].x, corners[2].y - corners[0].y);
			}
		}

		public override void SetTexture(Texture textureImageToDraw)
		{
			// A copy keeps the texture from appearing on every RawImage that shares the same
			// material.
			Material materialInstance = Instantiate(rawImage.material);
			materialInstance.mainTexture = textureImageToDraw;
			rawImage.material = materialInstance;
		}

		private void OnDestroy()
		{
			// We created a material instance in SetTexture, so remove it when not needed
			Destroy(rawImage.material);
		}

	}
}

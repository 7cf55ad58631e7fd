using UnityEngine;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
	/// <summary>
	/// A Blit-based tool to enable the player to draw on a drawing area.
	/// <para>
	/// Listens to drag and click events from a DragClickDetector. Each brush stamp positions the brush in the
	/// combine material and blits it into a render texture that the drawing area displays.
	/// </para>
	/// <para>
	/// There are no undo functions like there are for the Signals based BitmapDrawingToolSignal.
	/// </para>
	/// </summary>
	public class BitmapDrawingToolBlit : MonoBehaviour
	{
		[SerializeField] private Material combineBrushAndCanvasMaterial;
		[SerializeField] private DragClickDetector dragClickDetector;
		[SerializeField] private BitmapDrawingAreaBase drawingArea;  // Can be a uGUI RawImage, MeshRenderer, etc.

		[Header("Brush Size as a ratio of screen height: 10 means 1/10th of screen height")]
		[Range(1, 30)] public float brushSize = 10f;
		[Range(5, 15)] public float lineDensity = 5f;

		private RenderTexture drawingCanvasRenderTexture;

		private Camera mainCamera;
		private Vector2 lastPointerScreenPosition;

		private void Awake()
		{
			mainCamera = Camera.main;
			CreateRenderTextureToDrawTo();
			AddListeners();
		}


		private void AddListeners()
		{
			dragClickDetector.BeginDrag.AddListener(OnBeginDrag);
			dragClickDetector.Drag.AddListener(OnDrag);
			dragClickDetector.EndDrag.AddListener(OnEndDrag);
			dragClickDetector.Click.AddListener(OnPointerClick);
		}

		private void RemoveListeners()
		{
			dragClickDetector.BeginDrag.RemoveListener(OnBeginDrag);
			dragClickDetector.Drag.RemoveListener(OnDrag);
			dragClickDetector.EndDrag.RemoveListener(OnEndDrag);
			dragClickDetector.Click.RemoveListener(OnPointerClick);
		}

		// Create render texture that we draw to. Render texture is an "offscreen GPU buffer", basically a GPU texture.
		private void CreateRenderTextureToDrawTo()
		{
			// The render texture has useMipMap and autoGenerateMips turned off
			drawingCanvasRenderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32) { useMipMap = false, autoGenerateMips = false };
			// Start from a black texture
			Graphics.Blit(Texture2D.blackTexture, drawingCanvasRenderTexture);
			// Tell the Drawing Area to look at that image for it's material
			drawingArea.SetTexture(drawingCanvasRenderTexture);
			// Instantiate a material for this gameobject (avoids collision with any others, including the one on the prefab)
			Material materialInstance = Instantiate(combineBrushAndCanvasMaterial);
			// Use the render texture as the material's main texture
			materialInstance.mainTexture = drawingCanvasRenderTexture;
			// Register the material instance for use
			combineBrushAndCanvasMaterial = materialInstance;
		}


		// Remember where the drag starts
		public void OnBeginDrag(Vector2 screenPosition)
		{
			// Without this, the first drag segment would run from the previous stroke's end.
			lastPointerScreenPosition = screenPosition;
		}

		// DrawLine() calls DrawPoint() at set intervals — this smooths the line to make it seem continuous
		public void OnDrag(Vector2 screenPosition)
		{
			DrawLine(lastPointerScreenPosition, screenPosition);
			lastPointerScreenPosition = screenPosition;
		}

		public void OnEndDrag(Vector2 screenPosition)
		{
			// Nothing is drawn on release; the last segment was already drawn by OnDrag.
			lastPointerScreenPosition = screenPosition;
		}

		// A click just draws a single point
		public void OnPointerClick(Vector2 screenPosition)
		{
			DrawPoint(screenPosition);
		}


		private void DrawPoint(Vector2 screenPosition)
		{
			MoveBrushToPointerPos(ConvertPointerPosToTextureCoordOffset(screenPosition));
			RunShaderToStampBrushOverBackgroundDrawing();
		}

		private void DrawLine(Vector2 fromScreenPos, Vector2 toScreenPos)
		{
			// lineDensity = screen distance between points along this line
			int lineNumberOfPoints = Mathf.CeilToInt(Vector2.Distance(fromScreenPos, toScreenPos) / lineDensity);

			// convert the line to points, and draw
			for (int pointNo = 1; pointNo <= lineNumberOfPoints; pointNo++)
			{
				Vector2 interpolatedScreenPos = Vector2.Lerp(fromScreenPos, toScreenPos, ((float)pointNo / (float)lineNumberOfPoints));
				DrawPoint(interpolatedScreenPos);
			}
		}

		/// <summary>
		/// Returns 0..1 across the area, e.g. a pointer on the right edge at mid-height gives (1,
		/// 0.5). Values outside that range mean the pointer is off the area.
		/// </summary>
		private Vector2 ConvertPointerPosToTextureCoordOffset(Vector2 screenPosition)
		{
			// get screenposition in relation to drawing area
			Vector2 relativeScreenPos =
				(Vector2) mainCamera.ScreenToWorldPoint(screenPosition) -
				drawingArea.center; // relative to the center of the drawing area

			// adjust for non-square aspect ratios
			Vector2 screenToAreaAdjustmentVector = new Vector2(
				relativeScreenPos.x / drawingArea.size.x,
				relativeScreenPos.y / drawingArea.size.y);

			// make it range from 0 to 1 (is -0.5 to 0.5 before this)
			screenToAreaAdjustmentVector.x += 0.5f;
			screenToAreaAdjustmentVector.y += 0.5f;

			return screenToAreaAdjustmentVector;
		}

		/// <summary>
		/// Result is the brush texture's tiling: how many brush widths fit across the canvas, per
		/// axis.
		/// </summary>
		private Vector2 CalculateBrushSize()
		{
			// find the normalized brushSize, which is a ratio of the drawingArea height on screen

			float worldDistPerScreenPixels =
				(drawingArea.size.y / (2 * mainCamera.orthographicSize)) * Screen.height;
			// brushSize 10 on a 1080-pixel screen gives 108.
			float ratioOfOneTextPixelPerAreaHeight = Screen.height / brushSize;
			float minOnePixelForBrushSizeOnScreen =
				worldDistPerScreenPixels / ratioOfOneTextPixelPerAreaHeight;

			// adjust the width according to the drawing area
			return new Vector2(
				minOnePixelForBrushSizeOnScreen * (drawingArea.size.x / drawingArea.size.y),
				minOnePixelForBrushSizeOnScreen);
		}

		// Move brush to Pointer's Position (with respect to Drawing Area)
		private void MoveBrushToPointerPos(Vector2 pixelUV)
		{
			// The brush is placed through the scale and translation (ST) of the material's _SecondTex
			Vector2 brushSize = CalculateBrushSize();

			// Offset -(uv*scale)+0.5 puts the brush centre at uv, e.g. uv 0.25 with scale 4 gives
			// offset -0.5.
			combineBrushAndCanvasMaterial.SetVector("_SecondTex_ST", new Vector4(brushSize.x, brushSize.y,
				// 0.5f centers the brush on the pointer
				-(pixelUV.x * brushSize.x) + 0.5f, -(pixelUV.y * brushSize.y) + 0.5f));
		}

		// Run the Shader to Stamp the Brush to drawingCanvasRenderTexture
		private void RunShaderToStampBrushOverBackgroundDrawing()
		{
			// The material reads the render texture as _MainTex and writes into a temporary
			// texture, which is then copied back.
			RenderTexture temporaryRenderTexture = RenderTexture.GetTemporary(drawingCanvasRenderTexture.descriptor);
			Graphics.Blit(drawingCanvasRenderTexture, temporaryRenderTexture, combineBrushAndCanvasMaterial);
			Graphics.Blit(temporaryRenderTexture, drawingCanvasRenderTexture);
			RenderTexture.ReleaseTemporary(temporaryRenderTexture);
		}


		private void OnDestroy()
		{
			RemoveListeners();

			// Release frees the GPU memory now; Destroy removes the object itself.
			Destroy(combineBrushAndCanvasMaterial);
			drawingCanvasRenderTexture.Release();
			Destroy(drawingCanvasRenderTexture);
		}

	}
}

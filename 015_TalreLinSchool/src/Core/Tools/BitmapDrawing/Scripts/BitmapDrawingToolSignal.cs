using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
	/// <summary>
	/// A Signal-based tool to enable the player to draw on a drawing area.
	/// <para>
	/// Listens to drag and click events from a DragClickDetector. Brush strokes are painted as disks into a color
	/// signal, which is copied into the texture that the drawing area displays.
	/// </para>
	/// <para>
	/// Keeps up to undoLevels copies of the signal so strokes can be undone.
	/// </para>
	/// </summary> 
	public class BitmapDrawingToolSignal : MonoBehaviour
	{
		[SerializeField] private DragClickDetector dragClickDetector;
		[SerializeField] private BitmapDrawingAreaBase drawingArea;  // Can be a uGUI RawImage, MeshRenderer, etc.

		[Header("Brush Size as a ratio of screen height: 10 means 1/10th of screen height")]
		[Range(1, 30)] public float brushSize = 10f;

		public int undoLevels = 2;
		public int textureWidth = 512;
		public int textureHeight = 512;
		public Color brushColor = Color.red;
		public Color backgroundColor = Color.white;

		private SgSignal<Color> pixels;
		private SgSignal<Color>[] pixelsForUndo;
		private Texture2D textureImageToDraw;
		private int undoSlotsUsed;
		private Camera mainCamera;
		private Vector2 lastPointerScreenPosition;
		public UnityEvent UndoStatusChanged;

		public Texture2D TextureImageToDraw => textureImageToDraw;  // We expose the texture for objects that use the texture of what's drawn

		public bool CanUndo => undoSlotsUsed > 0;


		// Create the signal and undo buffers, then connect to the input events
		private void Start()
		{
			// Created in Start rather than Awake, so inspector values for size and undoLevels are
			// read once here and later changes have no effect.
			pixels = new SgSignal<Color>(textureWidth, textureHeight);
			InitUndoLevels();
			mainCamera = Camera.main;

			// Clear builds textureImageToDraw, which must exist before it is handed to the drawing
			// area.
			Clear();
			drawingArea.SetTexture(textureImageToDraw);
			AddListeners();
			UndoStatusChanged.Invoke();
		}

		// One buffer per undo level
		private void InitUndoLevels()
		{
			pixelsForUndo = new SgSignal<Color>[undoLevels];
			for (int i = 0; i < undoLevels; i++)
			{
				pixelsForUndo[i] = new SgSignal<Color>(pixels.GetWidth(), pixels.GetHeight());
			}
		}

		public void Clear()
		{
			pixels.SetAll(backgroundColor);
			UpdateTexture();
			// A cleared canvas keeps no undo history, so Clear cannot be undone.
			undoSlotsUsed = 0;
			UndoStatusChanged.Invoke();
		}

		public void Undo()
		{
			if (undoSlotsUsed == 0 || CanUndo == false)
			{
				Debug.LogError($"no steps to undo");
				return;
			}

			// Restores the most recent snapshot. Undo slots are ordered oldest first, with
			// undoSlotsUsed - 1 the newest.
			pixelsForUndo[undoSlotsUsed - 1].Copy(ref pixels);
			UpdateTexture();
			undoSlotsUsed--;
			UndoStatusChanged.Invoke();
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

		// Save an undo step and remember where the drag starts
		public void OnBeginDrag(Vector2 screenPosition)
		{
			// The snapshot is taken before any drawing, so one undo reverts the whole stroke.
			CreateUndoStep();
			lastPointerScreenPosition = screenPosition;
		}

		// Draw a line from the last pointer position to the current one
		public void OnDrag(Vector2 screenPosition)
		{
			DrawLine(lastPointerScreenPosition, screenPosition);
			lastPointerScreenPosition = screenPosition;
		}

		public void OnEndDrag(Vector2 screenPosition)
		{
			lastPointerScreenPosition = screenPosition;
		}

		// A click just draws a single point
		public void OnPointerClick(Vector2 screenPosition)
		{
			CreateUndoStep();
			DrawPoint(screenPosition);
		}


		// Copy the current pixels into the next undo slot, dropping the oldest one when all slots are used
		private void CreateUndoStep()
		{
			SgSignal<Color> temp;

			// When full, the slot buffers rotate so the oldest buffer is reused for the newest
			// snapshot; no new signal is allocated.
			if (undoSlotsUsed == undoLevels)
			{
				temp = pixelsForUndo[0];
				for (int i = 0; i < undoLevels - 1; i++)
				{
					pixelsForUndo[i] = pixelsForUndo[i + 1];
				}
				pixelsForUndo[undoLevels - 1] = temp;
				undoSlotsUsed = undoLevels - 1;
			}
			else
			{
				temp = pixelsForUndo[undoSlotsUsed];
			}

			pixels.Copy(ref temp);
			undoSlotsUsed++;
			// Keeps the count within 0..undoLevels. With undoLevels 0 the array is empty and the
			// index above fails.
			undoSlotsUsed = Mathf.Clamp(undoSlotsUsed, 0, undoLevels);
			UndoStatusChanged.Invoke();
		}

		// bottomLeft (instead of center) because Signal is bottom left anchored
		private P2i PosInImageFromPosInScreen(Vector3 screenPosition)
		{
			// Pixel coordinates may fall outside 0..width or 0..height when the pointer leaves the
			// area.
			Vector2 worldPoint = (Vector2) mainCamera.ScreenToWorldPoint(screenPosition) - drawingArea.bottomLeft;
			return new P2i
			{
				x = Mathf.RoundToInt(worldPoint.x / drawingArea.size.x * pixels.GetWidth()),
				y = Mathf.RoundToInt(worldPoint.y / drawingArea.size.y * pixels.GetHeight())
			};
		}

		private void DrawPoint(Vector2 screenPosition)
		{
			// Same start and end give one disk, because numOfPoints is at least 1.
			DrawLine(screenPosition, screenPosition);
		}

		// Paint disks along the line on the signal, then update the texture
		private void DrawLine(Vector2 fromScreenPos, Vector2 toScreenPos)
		{
			// Set brush radius in pixels from the world/pixel ratio of the drawing area
			float desiredBrushRadius = pixels.GetHeight() / brushSize / 2f /
				                         (drawingArea.size.y / (2 * mainCamera.orthographicSize));
			
			// positions in signal pixels
			Vector2 fromSignalPos = (Vector2) PosInImageFromPosInScreen(fromScreenPos);
			Vector2 toSignalPos = (Vector2) PosInImageFromPosInScreen(toScreenPos);
			
			float dist = Vector2.Distance(fromSignalPos, toSignalPos);
			float lineDensity = 10f;
			// Disks are spaced a fifth of desiredBrushRadius apart (radius*2/10), overlapping
			// heavily so the stroke looks continuous.
			float floatStep = desiredBrushRadius * 2 / lineDensity;
			int numOfPoints = Mathf.Max(1, Mathf.CeilToInt(dist / floatStep));
			for (int i = 1; i <= numOfPoints; i++)
			{
				Vector2 interpolatedPos = Vector2.Lerp(fromSignalPos, toSignalPos, ((float) i / (float) numOfPoints));
				pixels.SetDisk((P2i) interpolatedPos, desiredBrushRadius, brushColor);
			}

			// The whole texture is rebuilt once per segment, not once per disk.
			UpdateTexture();
		}

		private void UpdateTexture()
		{
			SgColor.TextureFromColor(ref textureImageToDraw, pixels);
		}

		private void OnDestroy()
		{
			RemoveListeners();
			// The signal buffers are plain managed data; only the Texture2D needs explicit
			// destruction.
			Destroy(textureImageToDraw);
		}

	}
}

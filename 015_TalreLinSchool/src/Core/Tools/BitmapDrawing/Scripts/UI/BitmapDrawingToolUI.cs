/*
 * Connects the drawing tool's buttons and drop menus to the drawing engine and publishes the
 * finished drawing. Awake fills the colour menu, subscribes to all controls and copies the config
 * into the engine; OnDestroy unsubscribes them again. Pressing done scales the engine texture to
 * thumbnail size and stores it in a save list mirrored by the slot saver. It then raises
 * SaveSlotSelected with the thumbnail and DoneEvent with the full texture. Picking a slot later
 * raises SaveSlotSelected with the stored thumbnail at that index.
 */
using TalreLin.School.Core.Tools.BitmapDrawing.Config;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI
{
    public class BitmapDrawingToolUI : MonoBehaviour
    {
        public UnityEvent CloseEvent = new UnityEvent();
        public BitmapDrawingEvent DoneEvent = new BitmapDrawingEvent();
        public BitmapDrawingEvent SaveSlotSelected = new BitmapDrawingEvent();

        [SerializeField]
        private BitmapDrawingToolConfig config;
        [SerializeField]
        private BitmapDrawingToolColorDropMenu colorDropMenu;
        [SerializeField]
        private BitmapDrawingToolDropMenu brushSizeDropMenu;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button doneButton;
        [SerializeField]
        private Button undoButton;
        [SerializeField]
        private Button trashButton;
        [SerializeField]
        private BitmapDrawingToolSignal drawingToolEngine;
        [SerializeField]
        private BitmapDrawingToolSlotSaver bitmapDrawingToolSlotSaver;

        /// <summary>
        /// Thumbnails are kept oldest first, in the same order as the slot saver's children, so a
        /// clicked slot index selects the matching entry.
        /// </summary>
        private List<Texture2D> saveSlots = new List<Texture2D>();

        private void Awake()
        {
            colorDropMenu.Init(config.palette);
            AddListeners();
            drawingToolEngine.backgroundColor = config.backgroundColor;
            // The starting brush uses the palette's eighth colour and the first brush size, so
            // both lists must be long enough.
            drawingToolEngine.brushColor = config.palette[7];
            drawingToolEngine.brushSize = config.brushSizes[0];
            drawingToolEngine.undoLevels = config.undoLevels;
            drawingToolEngine.textureWidth = config.textureWidth;
            drawingToolEngine.textureHeight = config.textureHeight;
            // The slot strip stays hidden until the first drawing is saved.
            if (bitmapDrawingToolSlotSaver != null)
                bitmapDrawingToolSlotSaver.gameObject.SetActive(false);
        }

        private void HandleColorDropMenuItemSelected(int index)
        {
            drawingToolEngine.brushColor = config.palette[index];
        }

        private void HandleBrushSizeDropMenuItemSelected(int index)
        {
            drawingToolEngine.brushSize = config.brushSizes[index];
        }

        private void HandleTrashButtonPress()
        {
            ClearDrawing();
        }

        public void ClearDrawing()
        {
            drawingToolEngine.Clear();
        }

        private void HandleUndoButtonPress()
        {
            drawingToolEngine.Undo();
        }

        private void HandleUndoStatusChanged()
        {
            // The undo button is enabled only while the engine reports something to undo.
            undoButton.interactable = drawingToolEngine.CanUndo;
        }

        private void HandleCloseButtonPress()
        {
            CloseEvent.Invoke();
        }

        private void HandleDoneButtonPress()
        {
            // The thumbnail is saved and announced before DoneEvent carries the full-size texture.
            AddNewDrawingToSaveSlot(drawingToolEngine.TextureImageToDraw);
            DoneEvent.Invoke(drawingToolEngine.TextureImageToDraw);
        }

        private void AddNewDrawingToSaveSlot(Texture2D newDrawing)
        {
            Texture2D scaledNewDrawing = ScaleTexture(drawingToolEngine.TextureImageToDraw, config.saveSlotTextureWidth, config.saveSlotTextureHeight);
            // Thumbnails are listed only when save slots are configured and a slot saver is
            // assigned; otherwise the thumbnail is only announced.
            if (config.saveSlots > 0 && bitmapDrawingToolSlotSaver != null)
            {
                bitmapDrawingToolSlotSaver.gameObject.SetActive(true);
                // When the list is full, the oldest thumbnail is dropped, matching the slot saver
                // destroying its first child. With 5 slots, the sixth drawing pushes out the
                // first.
                if (saveSlots.Count == config.saveSlots)
                    saveSlots.RemoveAt(0);
                saveSlots.Add(scaledNewDrawing);
                bitmapDrawingToolSlotSaver.AddItem(scaledNewDrawing, config.saveSlots);
            }
            SaveSlotSelected.Invoke(scaledNewDrawing);
        }

        private void HandleBitmapDrawingToolSaveSlotSelected(int index)
        {
            SaveSlotSelected.Invoke(saveSlots[index]);
        }

        Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            // Samples the source bilinearly at normalised coordinates into a new mipmapped
            // texture. GetPixels on the new texture only supplies an array of width times height.
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
            Color[] rpixels = result.GetPixels(0);
            float incX = (1.0f / (float)targetWidth);
            float incY = (1.0f / (float)targetHeight);
            for (int px = 0; px < rpixels.Length; px++)
            {
                // Index px maps to column px % targetWidth and row px / targetWidth. At width 100,
                // px 250 samples u = 0.5, v = 0.02.
                rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
            }
            result.SetPixels(rpixels, 0);
            // Apply uploads the pixels and regenerates mipmaps so the thumbnail can be displayed.
            result.Apply();
            return result;
        }

        private void AddListeners()
        {
            brushSizeDropMenu.ItemSelected.AddListener(HandleBrushSizeDropMenuItemSelected);
            colorDropMenu.ItemSelected.AddListener(HandleColorDropMenuItemSelected);
            trashButton.onClick.AddListener(HandleTrashButtonPress);
            undoButton.onClick.AddListener(HandleUndoButtonPress);
            doneButton.onClick.AddListener(HandleDoneButtonPress);
            closeButton.onClick.AddListener(HandleCloseButtonPress);
            drawingToolEngine.UndoStatusChanged.AddListener(HandleUndoStatusChanged);
            if (bitmapDrawingToolSlotSaver != null)
                bitmapDrawingToolSlotSaver.BitmapDrawingToolSaveSlotSelected.AddListener(HandleBitmapDrawingToolSaveSlotSelected);
        }

        /// <summary>
        /// Mirrors AddListeners one for one, so no handler stays subscribed after this component is
        /// destroyed.
        /// </summary>
        private void RemoveListeners()
        {
            brushSizeDropMenu.ItemSelected.RemoveListener(HandleBrushSizeDropMenuItemSelected);
            colorDropMenu.ItemSelected.RemoveListener(HandleColorDropMenuItemSelected);
            trashButton.onClick.RemoveListener(HandleTrashButtonPress);
            undoButton.onClick.RemoveListener(HandleUndoButtonPress);
            doneButton.onClick.RemoveListener(HandleDoneButtonPress);
            closeButton.onClick.RemoveListener(HandleCloseButtonPress);
            drawingToolEngine.UndoStatusChanged.RemoveListener(HandleUndoStatusChanged);
            if (bitmapDrawingToolSlotSaver != null)
                bitmapDrawingToolSlotSaver.BitmapDrawingToolSaveSlotSelected.RemoveListener(HandleBitmapDrawingToolSaveSlotSelected);
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
    }
}

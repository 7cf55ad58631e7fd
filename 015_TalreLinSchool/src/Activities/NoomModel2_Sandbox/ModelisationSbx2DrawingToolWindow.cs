/*
 * Replaces an item selector's item list with a bitmap drawing tool: each saved drawing becomes an
 * ItemBase that is handed to the selector. Init must be called first; it loads the config and
 * picks a mode. In full-screen mode the open button creates the tool once, lets it jump from the
 * pipe preview quad to the canvas centre while growing, and sends it back and hides it on close or
 * save. Otherwise the tool lives under this transform and opens and closes with the selector's own
 * toggle. The drawn items are owned here and destroyed with their textures when this object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TalreLin.School.Core.Tools.BitmapDrawing.Config;
using TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI;
using TalreLin.School.Core.Tools.Window;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
	public class ModelisationSbx2DrawingToolWindow : MonoBehaviour
	{
		/// <summary>
		/// Applied to the window in Init, before either mode is set up.
		/// </summary>
		[SerializeField] private Vector2 windowLocalPosition = Vector2.zero;
		[SerializeField] private Vector2 windowSize = Vector2.one;
		[SerializeField] private Window window;
		[SerializeField] private bool fullScreenWindow = true;
		/// <summary>
		/// Peak upward offset, in canvas units, of the arc added in AnimateUIJumpMovement.
		/// </summary>
		[SerializeField] private float jumpHeight = 100f;
		[SerializeField] private float jumpAnimationDuration = 0.4f;

		[SerializeField] private GameObject bitmapDrawingToolPrefab;
		[SerializeField] private ItemSelector itemSelector;
		[SerializeField] private ItemBase itemBasePrefab;
		[SerializeField] private BT_Event buttonOpen;
		[SerializeField] private Transform pipeDrawingPreviewQuad;

		// References
		private BitmapDrawingToolUI drawingToolUI;
		private BitmapDrawingToolConfig config;

		// Instantiation
		private GameObject drawingToolRoot;
		private Canvas drawingToolUICanvas;
		private RectTransform drawingToolUIRect;

		// Data
		private List<ItemBase> drawnItems = new List<ItemBase>();

		public void Init(string configFilename)
		{
			window.transform.localPosition = windowLocalPosition;
			window.SetSize(windowSize);

			config = Resources.Load<BitmapDrawingToolConfig>(configFilename);

			if(fullScreenWindow)
			{
				// A fresh UnityEvent drops any listeners the button already had, so pressing it
				// only opens the drawing tool.
				buttonOpen.m_EvtDown = new UnityEvent();
				buttonOpen.m_EvtDown.AddListener(HandleFullscreenWindowOpenButtonPress);
			}
			else
				AddItemSelectorListeners();
		}

		private void AddItemSelectorListeners()
		{
			itemSelector.OnToggled += HandleItemSelectorToggled;
			itemSelector.OnToggleAnimationComplete += HandleItemSelectorToggleAnimationComplete;
		}

		private void RemoveItemSelectorListeners()
		{
			itemSelector.OnToggled -= HandleItemSelectorToggled;
			itemSelector.OnToggleAnimationComplete -= HandleItemSelectorToggleAnimationComplete;
		}

		/// <summary>
		/// wasOpen false means the selector is opening; the tool is created on the first opening
		/// and reused afterwards.
		/// </summary>
		private void HandleItemSelectorToggled(bool wasOpen)
		{
			if (!wasOpen)
				InstantiateDrawingTool();
		}

		/// <summary>
		/// Runs after both opening and closing animations, so the canvas is empty on every
		/// appearance.
		/// </summary>
		private void HandleItemSelectorToggleAnimationComplete(bool isOpen)
		{
			drawingToolUI.ClearDrawing();
		}

		/// <summary>
		/// Guarded by drawingToolRoot, so the prefab is instantiated at most once per window.
		/// </summary>
		private void InstantiateDrawingTool()
		{
			if (drawingToolRoot != null)
				return;

			drawingToolRoot = Instantiate(bitmapDrawingToolPrefab);
			drawingToolUI = drawingToolRoot.GetComponentInChildren<BitmapDrawingToolUI>();

			if (fullScreenWindow)
			{
				drawingToolUICanvas = drawingToolRoot.GetComponent<Canvas>();
				// The canvas measures against the main camera, which
				// ConvertWorldToCanvasAnchorPosition depends on.
				drawingToolUICanvas.worldCamera = Camera.main;

				// Cache ref
				drawingToolUIRect = drawingToolUI.GetComponent<RectTransform>();
			}
			else
			{
				// worldPositionStays false keeps the prefab's local layout under this transform.
				drawingToolRoot.transform.SetParent(transform, false);
				drawingToolRoot.transform.localPosition = Vector3.zero;
				drawingToolRoot.transform.localScale = Vector3.one;
			}

			AddDrawingToolListeners();
		}

		private void AddDrawingToolListeners()
		{
			drawingToolUI.CloseEvent.AddListener(HandleDrawingClosed);
			drawingToolUI.SaveSlotSelected.AddListener(HandleSaveSlotSelected);
		}

		private void RemoveDrawingToolListeners()
		{
			if (drawingToolUI != null)
			{
				drawingToolUI.CloseEvent.RemoveListener(HandleDrawingClosed);
				drawingToolUI.SaveSlotSelected.RemoveListener(HandleSaveSlotSelected);
			}
		}

		/// <summary>
		/// Closing without saving puts the selector back to its default item.
		/// </summary>
		private void HandleDrawingClosed()
		{
			itemSelector.ResetToDefaultItem();
			CloseDrawingTool();
		}

		private void HandleSaveSlotSelected(Texture2D itemSizeTexture)
		{
			// Get item
			var item = drawnItems.FirstOrDefault(x => x.Tex2D == itemSizeTexture);

			// If null, instantiate a new one
			if (item == null)
			{
				item = Instantiate(itemBasePrefab);
				item.UseDrawingAsXray(itemSizeTexture);
				drawnItems.Add(item);
			}

			itemSelector.SetItem(item);
			// The item is hidden after being handed to the selector.
			item.gameObject.SetActive(false);

			CloseDrawingTool();
		}

		/// <summary>
		/// Full-screen mode only; drawingToolUIRect is cached only in that branch of
		/// InstantiateDrawingTool.
		/// </summary>
		private void HandleFullscreenWindowOpenButtonPress()
		{
			if (drawingToolRoot == null)
				InstantiateDrawingTool();
			else
				drawingToolRoot.gameObject.SetActive(true);

			// Starts the UI over the pipe preview at 1/15 scale, then jumps it to the canvas
			// centre while scaling to 1 over the same duration.
			drawingToolUIRect.anchoredPosition = ConvertWorldToCanvasAnchorPosition(pipeDrawingPreviewQuad.position);

			AnimateUIJumpMovement(Vector2.zero);
			drawingToolUI.transform.localScale = Vector3.one / 15f;
			drawingToolUI.transform.DOScale(Vector3.one, jumpAnimationDuration);
		}

		/// <summary>
		/// Scale is canvas units per world unit: a canvas 1080 high with orthographic size 9 gives
		/// 60, so world (2, -1) maps to (120, -60), measured from the canvas origin.
		/// </summary>
		private Vector2 ConvertWorldToCanvasAnchorPosition(Vector2 worldPosition)
		{
			var scale = drawingToolUICanvas.GetComponent<RectTransform>().sizeDelta.y / (drawingToolUICanvas.worldCamera.orthographicSize * 2f);
			return worldPosition * scale;
		}

		/// <summary>
		/// Tweens a 0 to 1 progress with OutSine ease; each update lerps from the starting position
		/// and adds jumpHeight times sin(pi times progress), which is 0 at both ends and peaks at
		/// 100 halfway with the defaults. The start is captured when the call is made.
		/// </summary>
		private void AnimateUIJumpMovement(Vector2 targetAnchorPosition)
		{
			var initialAnchorPosition = drawingToolUIRect.anchoredPosition;
			var animPercent = 0f;

			DOTween.To(() => animPercent, y => animPercent = y, 1f, jumpAnimationDuration).OnUpdate(() =>
			{
				var anchorPosition = Vector2.Lerp(initialAnchorPosition, targetAnchorPosition, animPercent);
				anchorPosition.y += jumpHeight * Mathf.Sin(animPercent * Mathf.PI);
				drawingToolUIRect.anchoredPosition = anchorPosition;
			}).SetEase(Ease.OutSine);
		}

		private void CloseDrawingTool()
		{	
			// Full screen reverses the opening jump and shrink and then hides the root for reuse;
			// otherwise toggling the selector closes it, and its animation callback clears the
			// drawing.
			if (fullScreenWindow)
			{
				// Animate UI jump towards cached position
				AnimateUIJumpMovement(ConvertWorldToCanvasAnchorPosition(pipeDrawingPreviewQuad.position));
				drawingToolUI.transform.DOScale(Vector3.one / 15f, jumpAnimationDuration).OnComplete(HandleFullScreenWindowCloseAnimationComplete);
			}
			else
				itemSelector.Toggle();
		}

		private void HandleFullScreenWindowCloseAnimationComplete()
		{
			drawingToolUI.ClearDrawing();
			drawingToolRoot.gameObject.SetActive(false);
		}

		private void DestroyItem(ItemBase item)
		{
			item.DestroyTexture();
			Destroy(item.gameObject);
		}

		/// <summary>
		/// Removing handlers that were never added is a no-op for C# events and UnityEvents, so
		/// both removals are unconditional across both modes.
		/// </summary>
		private void Destroy()
		{
			// Pooled items must destroy their own textures
			foreach (var item in drawnItems)
				DestroyItem(item);
			
			RemoveDrawingToolListeners();
			RemoveItemSelectorListeners();
		}

		private void OnDestroy()
		{
			Destroy();
		}
	}
}

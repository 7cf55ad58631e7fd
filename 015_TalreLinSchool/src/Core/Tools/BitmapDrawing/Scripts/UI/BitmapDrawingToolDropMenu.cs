/*
 * Animated drop-down menu. Awake collapses menuRect to zero along the drop axis, and Start records
 * the open size and wires the header and item buttons. The header button toggles the menu, first
 * closing any other open menu of this type. Choosing an item shows only its icon, closes the menu
 * when autoHide is set and raises ItemSelected with the item's index. Opening and closing are
 * DOTween tweens of menuRect.sizeDelta between zero and menuSize.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI
{
	public class BitmapDrawingToolDropMenuEvent : UnityEngine.Events.UnityEvent<int> { }

	[RequireComponent(typeof(Button))]
	public class BitmapDrawingToolDropMenu : MonoBehaviour
	{
		[SerializeField] protected bool autoSize = true;
		[SerializeField] private float dropDuration = 0.5f;
		[SerializeField] private bool autoHide = true;

		private Image imageButton;
		[SerializeField] private RectTransform menuRect;
		[SerializeField] protected RectTransform menuListRect;
		[SerializeField] protected DropdownMode dropdownMode;
		[SerializeField] protected List<Item> MenuItems;

		public bool isOpenMenu { get; private set; }
		private float menuSize;

		public BitmapDrawingToolDropMenuEvent ItemSelected = new BitmapDrawingToolDropMenuEvent();


		private void Awake()
		{
			imageButton = GetComponent<Image>();

			// Without autoSize, the open size is read here, before the next step collapses
			// menuRect to zero.
			if (!autoSize)
			{
				menuSize = dropdownMode == DropdownMode.Vertical ? menuRect.sizeDelta.y : menuRect.sizeDelta.x;
			}

			menuRect.sizeDelta = dropdownMode == DropdownMode.Vertical
				? new Vector2(menuRect.sizeDelta.x, 0)
				: new Vector2(0, menuRect.sizeDelta.y);
		}

		protected virtual void Start()
		{
			// With autoSize, the size is taken from menuListRect in Start, so any resizing done
			// before Start is included.
			if (autoSize && menuListRect != null)
			{
				menuSize = dropdownMode == DropdownMode.Vertical ? menuListRect.sizeDelta.y : menuListRect.sizeDelta.x;
			}

			// subscribe to each DropItem
			foreach (Item item in MenuItems)
			{
				if (item.btn != null)
				{
					// Each iteration captures its own item, so every button reports itself.
					item.btn.onClick.AddListener(() => { OnClickMenuItem(item); });
				}
			}

			// subscribe on Header button
			GetComponent<Button>().onClick.AddListener(OnClickShowHideMenu);
		}

		protected virtual void OnClickMenuItem(Item clickedItem)
		{
			foreach (Item item in MenuItems)
			{
				item.ShowIcon((item == clickedItem));
			}

			if (autoHide)
			{
				ShowHideMenu(false);
			}

			// Call Gameobject that wants to know this button has been pressed
			ItemSelected.Invoke(MenuItems.IndexOf(clickedItem));
		}

		private void OnClickShowHideMenu()
		{
			if (!isOpenMenu)
			{
				// Opening this menu first closes every other open one found in the scene.
				foreach (BitmapDrawingToolDropMenu item in FindObjectsOfType<BitmapDrawingToolDropMenu>())
				{
					if (item.isOpenMenu)
					{
						item.ShowHideMenu(false);
					}
				}
			}


			ShowHideMenu(!isOpenMenu);
		}

		public void ShowHideMenu(bool show)
		{
			isOpenMenu = show;
			float menuSizeDelta = isOpenMenu ? menuSize : 0;

			Ease easeFactor = show ? Ease.OutQuad : Ease.InQuad;

			// The tween starts from the current size, so a reversal mid-animation continues from
			// where it is; the size on the other axis is kept as it was at the call.
			if (dropdownMode == DropdownMode.Vertical)
			{
				DOTween.To(() => menuRect.sizeDelta,
						y => menuRect.sizeDelta = y,
						new Vector2(menuRect.sizeDelta.x, menuSizeDelta),
						dropDuration)
					.SetEase(easeFactor);
			}
			else
			{
				DOTween.To(() => menuRect.sizeDelta,
						x => menuRect.sizeDelta = x,
						new Vector2(menuSizeDelta, menuRect.sizeDelta.y),
						dropDuration)
					.SetEase(easeFactor);
			}
		}

		[Serializable]
		public class Item
		{
			public Button btn;
			public Image icon;

			public void ShowIcon(bool show)
			{
				// Items without an icon are skipped.
				if (icon == null)
					return;

				icon.gameObject.SetActive(show);
			}
		}

		public enum DropdownMode
		{
			Vertical,
			Horizontal
		}
	}
}

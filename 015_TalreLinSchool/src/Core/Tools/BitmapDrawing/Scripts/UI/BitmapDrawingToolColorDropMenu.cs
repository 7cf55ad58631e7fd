/*
 * Builds a colour drop-down from a palette. For each colour, Init clones the template button into
 * the list and makes a hidden copy of the template icon under the same parent, then registers the
 * pair as one Item. It shows entry 7's icon as the default, destroys the templates and, when
 * autoSize is on, stretches the list to fit. Init has to run before the base Start, because Start
 * subscribes only the items already in MenuItems and measures menuListRect for the drop size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI
{
	[RequireComponent(typeof(Button))]
	public class BitmapDrawingToolColorDropMenu : BitmapDrawingToolDropMenu
	{
		[SerializeField] private GameObject templateButton;
		[SerializeField] private Image templateIcon;


		public void Init(List<Color> palette)
		{
			SpawnItems(palette);
			UpdateRectSize(palette.Count);
		}

		private void SpawnItems(List<Color> palette)
		{
			templateButton.transform.SetParent(null);

			foreach (Color color in palette)
			{
				// Create new button: show color 
				GameObject newButton = Instantiate(templateButton);
				newButton.transform.GetChild(0).gameObject.GetComponent<Image>().color = color;
				newButton.transform.SetParent(menuListRect.transform);

				// Create new icon (clone of the template)
				Image newIcon = Instantiate(templateIcon);
				newIcon.transform.SetParent(templateIcon.transform.parent);
				newIcon.color = color;
				newIcon.transform.localPosition = templateIcon.transform.localPosition;
				newIcon.transform.localScale = templateIcon.transform.localScale;
				newIcon.rectTransform.sizeDelta = templateIcon.rectTransform.sizeDelta;
				newIcon.gameObject.SetActive(false); // Hide this instance until it's needed

				BitmapDrawingToolDropMenu.Item newItem = new BitmapDrawingToolDropMenu.Item();
				newItem.btn = newButton.GetComponent<Button>();
				newItem.icon = newIcon;
				MenuItems.Add(newItem);
			}

			// Needs at least eight colours; with fewer, this index throws.
			MenuItems[7].icon.gameObject.SetActive(true); // default color

			Destroy(templateIcon.gameObject);
			Destroy(templateButton.gameObject);
		}

		private void UpdateRectSize(int itemsCount)
		{
			if (autoSize)
			{
				// Destroy is deferred to the end of the frame, so the template's RectTransform can
				// still be read here. For example, 10 items 40 tall give a list 400 tall.
				RectTransform itemRect = templateButton.GetComponent<RectTransform>();
				if (dropdownMode == DropdownMode.Vertical)
				{
					float newSizeY = itemRect.sizeDelta.y * itemsCount;
					menuListRect.sizeDelta = new Vector2(menuListRect.sizeDelta.x, newSizeY);
				}
				else
				{
					float newSizeX = itemRect.sizeDelta.x * itemsCount;
					menuListRect.sizeDelta = new Vector2(newSizeX, menuListRect.sizeDelta.y);
				}
			}
		}
	}
}

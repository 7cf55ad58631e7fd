/*
 * Each frame, joins with spaces the texts of the marked localized children of parent into this
 * label.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ModestTree;

namespace TalreLin.Accessibility
{
	public class AccessibleBypassLocalizedTextContainerLabel : AccessibleBypassComponent<Text>
	{
		[SerializeField] private GameObject parent;
		private int localizedTextsCount;

		void Update()
		{
			var localizedTexts = parent.GetComponentsInChildren<AccessibleBypassLocalizedText>();
			// Only a change in count triggers a rebuild, so text edits at the same count keep the
			// old label.
			if (localizedTextsCount != localizedTexts.Length)
			{
				localizedTextsCount = localizedTexts.Length;
				component.text = localizedTexts.Select(l => l.Component.text).Join(" ");
			}
		}
	}
}

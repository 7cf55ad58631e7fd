/*
 * Marks a Text that also has a Localizer, so a container label can gather its displayed string.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Glocalization;

namespace TalreLin.Accessibility
{
	[RequireComponent(typeof(Localizer))]
	[RequireComponent(typeof(Text))]
	public class AccessibleBypassLocalizedText : AccessibleBypassComponent<Text>
	{
		[SerializeField] private Localizer localizer;
		public Localizer Localizer { get { return localizer; } }
	}
}

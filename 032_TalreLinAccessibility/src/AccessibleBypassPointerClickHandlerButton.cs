/*
 * Forwards this Button's click to another element as a pointer-click event built on the current
 * EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.Accessibility
{
	[RequireComponent(typeof(Button))]
	public class AccessibleBypassPointerClickHandlerButton : AccessibleBypassComponent<Button>
	{
		[SerializeField] public UAP_BaseElement target;

		protected override void Start()
		{
			// Throws when the target shares this GameObject, before base.Start runs and before the
			// listener is added.
			if (target.gameObject == gameObject)
			{
				throw new System.Exception("Target must be different from this gameobject");
			}

			base.Start();

			component.onClick.AddListener(PointerClickHandlerTrigger);
		}

		void PointerClickHandlerTrigger()
		{
			var data = new PointerEventData(EventSystem.current);
			ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerClickHandler);
		}
	}
}

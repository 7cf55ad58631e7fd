/*
 * Forwards a Button click to another element as a pointer-down followed by a pointer-up, so the
 * target reacts as if pressed and released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.Accessibility
{
	public class AccessibleByPassPointerDownUpHandlerButton : AccessibleBypassComponent<Button>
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
			ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerUpHandler);
		}
	}
}

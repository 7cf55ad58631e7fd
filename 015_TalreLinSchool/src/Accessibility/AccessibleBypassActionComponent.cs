/*
 * Forwards clicks on this object's Button to the ActionComponent on a separately assigned target
 * element, and throws in Start if that target sits on this same GameObject.
 */
using System;
using TalreLin.Accessibility;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Accessibility
{
    public class AccessibleBypassActionComponent : AccessibleBypassComponent<Button>
    {
        [SerializeField] public UAP_BaseElement target;

        override protected void Start() {
            if (target.gameObject == this.gameObject)
                throw new Exception("Target must be different from this gameobject");

            base.Start();
            this.component.onClick.AddListener(PointerClickHandlerTrigger);
        }

        private void PointerClickHandlerTrigger() {
            // The lookup runs on every click, so a target without an ActionComponent is silently
            // ignored.
            var action = target.GetComponent<ActionComponent>();
            if (action != null) {
                action.Trigger();
            }
        }

    }
}

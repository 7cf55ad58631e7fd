/*
 * Relays pointer clicks on a 2D collider. While enabled it raises OnClick, and when propagateEvent
 * is set or the component is disabled it re-sends the same click to the nearest click handler
 * above it in the hierarchy, so a disabled linker lets clicks pass through.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class InteractableClickableAreaEventLinker : MonoBehaviour, IPointerClickHandler
    {
        public bool propagateEvent = false;

        public event Action<PointerEventData> OnClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (enabled && OnClick != null)
            {
                OnClick(eventData);
            }

            // When enabled with propagateEvent set, both steps run: local subscribers first, then
            // the ancestor.
            if (propagateEvent || !enabled)
            {
                // The search starts at the parent transform, so handlers on this
                // GameObject are not found here.
                var parent = transform.parent != null ? transform.parent.GetComponentInParent<IPointerClickHandler>() as Component : null;
                if (parent != null)
                {
                    // Calls every click handler on that ancestor's GameObject.
                    ExecuteEvents.Execute<IPointerClickHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var clickData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnPointerClick(clickData);
                        }
                    );
                }
            }
        }
    }
}

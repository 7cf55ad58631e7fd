/*
 * Relays the three drag phases of a 2D collider in the same way. While enabled, each phase raises
 * its own event, and when propagateEvent is set or the component is disabled, the phase is re-sent
 * to the nearest ancestor that implements that phase's handler interface. Each phase runs its own
 * search, so begin, drag and end can reach different ancestors if those implement different
 * interfaces.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class InteractableDragAreaEventLinker : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Forwards to ancestors even while enabled; a disabled linker forwards regardless of this
        /// flag.
        /// </summary>
        public bool propagateEvent = false;

        /// <summary>
        /// Raised only while the component is enabled; subscribers get the original event data.
        /// </summary>
        public event Action<PointerEventData> OnBeginDrag;
        public event Action<PointerEventData> OnDrag;
        public event Action<PointerEventData> OnEndDrag;

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (enabled && OnBeginDrag != null)
            {
                OnBeginDrag(eventData);
            }

            if (propagateEvent || !enabled)
            {
                // This search starts at the parent GameObject, so this linker does not receive
                // its own event again.
                var parent = transform.parent != null ? transform.parent.GetComponentInParent<IBeginDragHandler>() as Component : null;
                if (parent != null)
                {
                    // Every begin-drag handler on the ancestor's GameObject is called; if that
                    // ancestor is another linker, it may forward further up.
                    ExecuteEvents.Execute<IBeginDragHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var dragData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnBeginDrag(dragData);
                        }
                    );
                }
            }
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (enabled && OnDrag != null)
            {
                OnDrag(eventData);
            }

            if (propagateEvent || !enabled)
            {
                // The search runs again on each drag step, so a hierarchy change during a drag
                // changes the receiver.
                var parent = transform.parent != null ? transform.parent.GetComponentInParent<IDragHandler>() as Component : null;
                if (parent != null)
                {
                    ExecuteEvents.Execute<IDragHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var dragData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnDrag(dragData);
                        }
                    );
                }
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            // If the component is disabled between begin and end, local subscribers miss the end
            // phase and it goes to the ancestor instead.
            if (enabled && OnEndDrag != null)
            {
                OnEndDrag(eventData);
            }

            if (propagateEvent || !enabled)
            {
                var parent = transform.parent != null ? transform.parent.GetComponentInParent<IEndDragHandler>() as Component : null;
                if (parent != null)
                {
                    ExecuteEvents.Execute<IEndDragHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var dragData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnEndDrag(dragData);
                        }
                    );
                }
            }
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
    /// <summary>
    /// Does the same as the click linker for the begin, drag and end drag events, each passed up on
    /// its own.
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class InteractableDragAreaEventLinker : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public bool propagateEvent = false;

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
                // This search also includes this GameObject itself, so a handler on the same
                // object can receive the event.
                var parent = GetComponentInParent<IBeginDragHandler>() as Component;
                if (parent != null)
                {
                    ExecuteEvents.Execute<IBeginDragHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var clickData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnBeginDrag(clickData);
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
                var parent = GetComponentInParent<IDragHandler>() as Component;
                if (parent != null)
                {
                    ExecuteEvents.Execute<IDragHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var clickData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnDrag(clickData);
                        }
                    );
                }
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (enabled && OnEndDrag != null)
            {
                OnEndDrag(eventData);
            }

            if (propagateEvent || !enabled)
            {
                var parent = GetComponentInParent<IEndDragHandler>() as Component;
                if (parent != null)
                {
                    ExecuteEvents.Execute<IEndDragHandler>(
                        parent.gameObject,
                        eventData,
                        (handler, data) =>
                        {
                            var clickData = ExecuteEvents.ValidateEventData<PointerEventData>(data);
                            handler.OnEndDrag(clickData);
                        }
                    );
                }
            }
        }
    }
}

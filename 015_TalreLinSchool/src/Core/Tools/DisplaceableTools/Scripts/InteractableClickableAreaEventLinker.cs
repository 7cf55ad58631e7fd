using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
    /// <summary>
    /// Forwards clicks to local listeners. When propagateEvent is set, or the component is
    /// disabled, the click is also passed to the nearest handler among its parents.
    /// </summary>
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

            if (propagateEvent || !enabled)
            {
                // GetComponentInParent also searches this object, so a handler on the same
                // GameObject can be found here.
                var parent = GetComponentInParent<IPointerClickHandler>() as Component;
                if (parent != null)
                {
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

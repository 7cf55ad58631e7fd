/*
 * Turns an Image into a pointer target that forwards click and drag events through C# events. An
 * interactable flag gates these events and also toggles the image's raycast target, so a disabled
 * button stops receiving pointer events. A click is not forwarded while a drag is in progress.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VALROVIA.NumberLine
{
    [RequireComponent(typeof(Image))]
    public class DraggableButton : Cancelable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        Image image;

        [SerializeField]
        bool interactable = true;
        public bool Interactable
        {
            get => interactable;
            // The null check covers the setter running before Awake has fetched the image; Awake
            // then applies the stored flag.
            set {
                interactable = value;
                if (image != null) image.raycastTarget = interactable;
                onInteractableChange?.Invoke(value);
            }
        }

        public event Action<PointerEventData> onClick;
        public event Action<PointerEventData> onDragBegin;
        public event Action<PointerEventData> onDrag;
        public event Action<PointerEventData> onDragEnd;
        public event Action<Boolean> onInteractableChange;

        protected bool IsDragging { get; private set; }

        /// <summary>
        /// Subclasses that override this must call it, or image stays null and the raycast target
        /// is never synced.
        /// </summary>
        protected virtual void Awake()
        {
            this.image = GetComponent<Image>();
            image.raycastTarget = interactable;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!Interactable) return;
            this.IsDragging = true;
            this.onDragBegin?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!Interactable || !IsDragging) return;
            this.onDrag?.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // IsDragging is cleared even when the button was disabled mid-drag, so a later click
            // is not blocked, but the end event is only sent while interactable.
            if (!IsDragging) return;
            this.IsDragging = false;
            if (!Interactable) return;
            this.onDragEnd?.Invoke(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!Interactable || IsDragging) return;
            this.onClick?.Invoke(eventData);
        }

        public override void Cancel()
        {
        }
    }
}

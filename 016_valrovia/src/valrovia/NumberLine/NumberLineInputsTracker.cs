/*
 * Turns Unity pointer events on this object, plus pinch events from an optional injected
 * IPinchController, into number-line events that carry the injected INumberLine. A pinch takes
 * precedence: while it lasts, new drags are not started, an ongoing drag is cancelled on its next
 * update, and pointer-down and click are suppressed. Three flags carry this state between
 * callbacks, so the order in which Unity and the pinch controller call them decides the outcome.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace VALROVIA.NumberLine
{

    public class NumberLineInputsTracker : MonoBehaviour, INumberLineInputsTracker, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler
	{
		#region Fields
		[Inject] private INumberLine numberLine;
		/// <summary>
		/// Optional binding: without a pinch controller, pinch events never fire and hasBeginPinch
		/// stays false.
		/// </summary>
		[Inject(Optional = true)] IPinchController pinchController;
        /// <summary>
        /// The events are private; the public properties below expose them as delegate properties.
        /// Subscribers' += and -= go through get and set, and assigning with = replaces every
        /// handler.
        /// </summary>
        private event Action<INumberLine, IPinchController> onNumberLineBeginPinch;
        private event Action<INumberLine, IPinchController> onNumberLinePinch;
        private event Action<INumberLine, IPinchController> onNumberLineEndPinch;
        private event Action<INumberLine, PointerEventData> onNumberLinePointerDown;
        private event Action<INumberLine, PointerEventData> onNumberLineClicked;
        private event Action<INumberLine, PointerEventData> onNumberLineBeginDrag;
        private event Action<INumberLine, PointerEventData> onNumberLineDrag;
        private event Action<INumberLine, PointerEventData> onNumberLineEndDrag;
        private event Action<INumberLine, PointerEventData> onNumberLineCancelDrag;
		/// <summary>
		/// True from a begin-drag accepted outside a pinch until its end or cancel.
		/// </summary>
		bool hasBeginDrag = false;
		bool hasBeginPinch = false;
		/// <summary>
		/// Suppresses the click Unity raises after a drag or during a pinch; cleared by the next
		/// pointer down outside a pinch.
		/// </summary>
		bool cancelClick = false;
		#endregion

		#region Getter Setter
		public Action<INumberLine, IPinchController> OnNumberLineBeginPinch
        {
            get { return onNumberLineBeginPinch; }
            set { onNumberLineBeginPinch = value; }
        }
		public Action<INumberLine, IPinchController> OnNumberLinePinch
        {
            get { return onNumberLinePinch; }
            set { onNumberLinePinch = value; }
        }
		public Action<INumberLine, IPinchController> OnNumberLineEndPinch
        {
            get { return onNumberLineEndPinch; }
            set { onNumberLineEndPinch = value; }
        }
		public Action<INumberLine, PointerEventData> OnNumberLinePointerDown
        {
            get { return onNumberLinePointerDown; }
            set { onNumberLinePointerDown = value; }
        }
		public Action<INumberLine, PointerEventData> OnNumberLineClicked
        {
            get { return onNumberLineClicked; }
            set { onNumberLineClicked = value; }
        }
		public Action<INumberLine, PointerEventData> OnNumberLineBeginDrag
        {
            get { return onNumberLineBeginDrag; }
            set { onNumberLineBeginDrag = value; }
        }
		public Action<INumberLine, PointerEventData> OnNumberLineDrag
        {
            get { return onNumberLineDrag; }
            set { onNumberLineDrag = value; }
        }
		public Action<INumberLine, PointerEventData> OnNumberLineEndDrag
        {
            get { return onNumberLineEndDrag; }
            set { onNumberLineEndDrag = value; }
        }
		public Action<INumberLine, PointerEventData> OnNumberLineCancelDrag
        {
            get { return onNumberLineCancelDrag; }
            set { onNumberLineCancelDrag = value; }
        }
		#endregion

		#region Unity Methods
		private void Awake()
        {
            if (pinchController != null)
            {
                pinchController.OnBeginPinch += OnBeginPinch;
                pinchController.OnPinch += OnPinch;
                pinchController.OnEndPinch += OnEndPinch;
            }
        }

        private void OnBeginPinch(IPinchController _pinchController)
        {
            hasBeginPinch = true;
            // A pinch also blocks the click that may follow when the fingers lift.
            cancelClick = true;
            if (onNumberLineBeginPinch != null) onNumberLineBeginPinch(numberLine, _pinchController);
        }

        private void OnPinch(IPinchController _pinchController)
        {
			if (onNumberLinePinch != null) onNumberLinePinch(numberLine, _pinchController);
        }

        private void OnEndPinch(IPinchController _pinchController)
        {
			if (onNumberLineEndPinch != null) onNumberLineEndPinch(numberLine, _pinchController);
            // The flag is cleared only after end handlers run. A drag cancelled by this pinch does
            // not resume, because hasBeginDrag stays false until a new begin-drag.
            hasBeginPinch = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
			// A drag that begins during a pinch is ignored entirely, but it still cancels the
			// click.
			if (!hasBeginPinch)
			{
				hasBeginDrag = true;
				if(onNumberLineBeginDrag != null) onNumberLineBeginDrag(numberLine, eventData);
			}
			cancelClick = true;
		}

        public void OnDrag(PointerEventData eventData)
        {
			if (hasBeginDrag)
			{
				// A pinch that starts mid-drag turns the drag into one cancel event, since
				// hasBeginDrag is cleared here; the later end-drag is then not forwarded.
				if (hasBeginPinch)
				{
					hasBeginDrag = false;
					if(onNumberLineCancelDrag != null) onNumberLineCancelDrag(numberLine, eventData);
				}
				else
				{
					if(onNumberLineDrag != null) onNumberLineDrag(numberLine, eventData);
				}
			}
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (hasBeginDrag)
			{
				if(onNumberLineEndDrag != null) onNumberLineEndDrag(numberLine, eventData);
			}
			// Cleared in every case, so the next gesture starts fresh.
			hasBeginDrag = false;
		}

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click passes only when no drag or pinch happened since the last pointer down
            // outside a pinch.
            if (!cancelClick)
            {
                if (onNumberLineClicked != null) onNumberLineClicked(numberLine, eventData);
                cancelClick = false;
            }
        }
        public void OnPointerDown(PointerEventData eventData)
        {
			// During a pinch, a further pointer down is not reported and marks the click as
			// cancelled.
			if (!hasBeginPinch)
			{
				cancelClick = false;
				if (onNumberLinePointerDown != null) onNumberLinePointerDown(numberLine, eventData);
			}
			else
			{
				cancelClick = true;
			}
        }
		/// <summary>
		/// Detaches from the pinch controller so it no longer calls into this destroyed component.
		/// </summary>
		private void OnDestroy()
        {
            if (pinchController != null)
            {
                pinchController.OnBeginPinch -= OnBeginPinch;
                pinchController.OnPinch -= OnPinch;
                pinchController.OnEndPinch -= OnEndPinch;
            }
		}
		#endregion
	}
}

/*
 * Exposes settable callbacks for pointer and pinch input on a number line, each taking the
 * INumberLine concerned. Pointer down, click and drag phases add Unity's PointerEventData. Pinch
 * phases add the IPinchController.
 */
using UnityEngine.EventSystems;

namespace VALROVIA.NumberLine
{
    public interface INumberLineInputsTracker
    {
        /// <summary>
        /// These are plain settable properties rather than events, so assigning with = replaces any
        /// earlier handler; combine with += to keep existing listeners.
        /// </summary>
        System.Action<INumberLine, PointerEventData> OnNumberLinePointerDown { get; set; }
        System.Action<INumberLine, PointerEventData> OnNumberLineClicked { get; set; }
        System.Action<INumberLine, PointerEventData> OnNumberLineBeginDrag { get; set; }
        System.Action<INumberLine, PointerEventData> OnNumberLineDrag { get; set; }
        System.Action<INumberLine, PointerEventData> OnNumberLineEndDrag { get; set; }
        System.Action<INumberLine, PointerEventData> OnNumberLineCancelDrag { get; set; }
        /// <summary>
        /// Pinch callbacks carry the controller itself, whose StartPinchData, CurrentPinchData,
        /// Force and Delta describe the gesture.
        /// </summary>
        System.Action<INumberLine, IPinchController> OnNumberLineBeginPinch { get; set; }
        System.Action<INumberLine, IPinchController> OnNumberLinePinch { get; set; }
        System.Action<INumberLine, IPinchController> OnNumberLineEndPinch { get; set; }
    }
}

using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts
{
	/// <summary> Event carrying the pointer's screen position. </summary>
	public class DragClickDetectorEvent : UnityEvent<UnityEngine.Vector2> { }

	/// <summary>
	/// Creates events for dragging and clicking actions that other scripts can register to.
	/// <para>
	/// Attach this script to a drawing area to detect drag and click events on it.
	/// </para>
	/// </summary>
	public class DragClickDetector : UnityEngine.MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public DragClickDetectorEvent BeginDrag = new DragClickDetectorEvent();
		public DragClickDetectorEvent Drag = new DragClickDetectorEvent();
		public DragClickDetectorEvent EndDrag = new DragClickDetectorEvent();
		public DragClickDetectorEvent Click = new DragClickDetectorEvent();

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Marks the pointer as dragging so a drag does not also fire Click on release.
			eventData.eligibleForClick = false;
			BeginDrag.Invoke(eventData.position);
		}

		public void OnDrag(PointerEventData eventData)
		{
			Drag.Invoke(eventData.position);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			EndDrag.Invoke(eventData.position);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Click.Invoke(eventData.position);
		}
	}
}

// Additions to the stand-in engine for 015's app, hub, stickers and utilities (015 outside Core and Activities),
// written for this project from their callers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public partial struct Resolution
    {
        public int width;
        public int height;
        public override string ToString() => $"{width} x {height}";
    }

    /// <summary>Editor gizmos: nothing is drawn in a player; the colour is kept.</summary>
    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static partial class Input
    {
        /// <summary>The scroll of the mouse wheel this frame (set by the driver, zero by default).</summary>
        public static Vector2 mouseScrollDelta { get; set; }

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        /// <summary>The one axis the code reads, "Mouse ScrollWheel": the wheel's vertical scroll.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;
    }

    public partial class TextMesh
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed partial class ParticleSystem
    {
        public void Stop() => isPlaying = false;
    }

    public static partial class Screen
    {
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;

        /// <summary>The display's resolution: the stand-in's screen size.</summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            fullScreenMode = mode;
            SetResolution(w, h, mode != FullScreenMode.Windowed);
        }
    }
}

namespace UnityEngine.UI
{
    public static partial class LayoutRebuilder
    {
        /// <summary>No layout is computed in the stand-in: the rect keeps its size.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>Receives the pointer events and calls the callbacks of the entries registered for them.</summary>
    public partial class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
        IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in m_Delegates.ToArray())
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Execute(EventTriggerType.Drop, eventData);
        public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
    }

    public partial class PhysicsRaycaster : BaseRaycaster
    {
        public LayerMask eventMask { get; set; }
    }

    public partial class Physics2DRaycaster : PhysicsRaycaster { }
}

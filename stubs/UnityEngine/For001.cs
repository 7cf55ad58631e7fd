// Stand-in additions for part 001 (account services): Unity members its files call that the engine lacked.
// Written for this project from 001's callers.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour
    {
        protected virtual void Start() { }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>Calls the callbacks of its entries for the pointer events it receives.</summary>
    public partial class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [System.Serializable] public partial class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

        [System.Serializable]
        public partial class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private System.Collections.Generic.List<Entry> m_Delegates;

        public System.Collections.Generic.List<Entry> triggers
        {
            get => m_Delegates ?? (m_Delegates = new System.Collections.Generic.List<Entry>());
            set => m_Delegates = value;
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}

namespace UnityEngine.UI
{
    /// <summary>Layout values only: the stand-in lays nothing out.</summary>
    public abstract partial class LayoutGroup : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    /// <summary>The stand-in lays nothing out, so a rebuild has nothing to do.</summary>
    public static partial class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public partial class Scrollbar
    {
        [SerializeField] int m_NumberOfSteps;
        public int numberOfSteps { get => m_NumberOfSteps; set => m_NumberOfSteps = value; }
    }

    public partial class InputField
    {
        public TouchScreenKeyboardType keyboardType { get; set; }
    }
}

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, NintendoNetworkAccount, Social, Search, DecimalPad, OneTimeCode }

    public partial class AudioSource
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
    }
}

namespace UnityEngine.CrashReportHandler
{
    /// <summary>Keeps the user metadata that a crash report would carry.</summary>
    public static partial class CrashReportHandler
    {
        static readonly System.Collections.Generic.Dictionary<string, string> s_Metadata = new System.Collections.Generic.Dictionary<string, string>();
        public static void SetUserMetadata(string key, string value) { if (value == null) s_Metadata.Remove(key); else s_Metadata[key] = value; }
        public static string GetUserMetadata(string key) => s_Metadata.TryGetValue(key, out var value) ? value : null;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Unity's ToggleGroup.RegisterToggle is public; the stand-in's is internal, so 001 reaches it here.</summary>
    public static partial class ToggleGroupFor001
    {
        public static void RegisterToggle(this ToggleGroup group, Toggle toggle) => group.RegisterToggle(toggle);
    }
}

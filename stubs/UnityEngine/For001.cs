// Stand-in additions for part 001 (account services): Unity members its files call that the engine lacked.
// Written for this project from 001's callers.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour
    {
        protected virtual void Start() { }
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

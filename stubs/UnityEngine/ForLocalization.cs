// Stands in for the bits of Unity's audio module and of TextMeshPro that the localization parts (024, 006) call:
// AudioSource (clip, isPlaying, playOnAwake, Play), MissingReferenceException, and TMP_FontAsset with the font of a TMP
// text component.
// Written for this project from its callers (024 AudioSourceClipLocalizer, AudioClipMemoryTest; 006 TMP font plug-in).
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        /// <summary>As in Unity, giving a source another clip stops what it was playing.</summary>
        public AudioClip clip { get => m_Clip; set { if (m_Clip != value) isPlaying = false; m_Clip = value; } }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = m_Clip != null;
    }

    public partial class MissingReferenceException : System.SystemException
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}

namespace TMPro
{
    public partial class TMP_FontAsset : UnityEngine.ScriptableObject
    {
    }

    public abstract partial class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public TMP_FontAsset font { get; set; }
        public virtual string text { get; set; }
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The world-space TextMeshPro text: holds what is set on it.</summary>
    public partial class TextMeshPro : TMP_Text
    {
    }
}

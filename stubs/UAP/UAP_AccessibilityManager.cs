// Stand-in for the UI Accessibility Plugin's manager, written for this project from its callers (032, 001, 015).
// It keeps the plug-in's static state: whether accessibility and the reader are on, the speech rate, and the saved
// enabled state under the PlayerPrefs key "UAP_Enabled_State". It speaks nothing.
using UnityEngine;

public partial class UAP_AccessibilityManager : MonoBehaviour
{
    const string EnabledStateKey = "UAP_Enabled_State";
    const int DefaultSpeechRate = 50;

    static UAP_AccessibilityManager instance;
    static bool initialized;
    static bool enabled_;
    static int speechRate = DefaultSpeechRate;

    public static bool UseStub { get; set; }
    public static bool IsReaderEnabled { get; set; } = true;

    public bool m_DefaultState;
    public bool m_SaveEnabledState;
    public bool m_EditorOverride;
    public bool IsTouchBlockerEnabled { get; set; }

    void Awake()
    {
        instance = this;
        Initialize();
    }

    /// <summary>
    /// The first manager to wake decides the starting state: the saved one when it keeps it, else m_DefaultState.
    /// </summary>
    void Initialize()
    {
        if (initialized) return;
        initialized = true;
        enabled_ = m_SaveEnabledState && PlayerPrefs.HasKey(EnabledStateKey)
            ? PlayerPrefs.GetInt(EnabledStateKey, 0) == 1
            : m_DefaultState;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>Forgets the state so that the next manager to wake initializes again.</summary>
    public static void ReInitialize()
    {
        initialized = false;
        enabled_ = false;
        speechRate = DefaultSpeechRate;
        if (instance != null) instance.Initialize();
    }

    public static bool IsEnabled() => enabled_;

    /// <summary>Enabled, and a manager is alive and active in the scene.</summary>
    public static bool IsActive() => enabled_ && instance != null && instance.isActiveAndEnabled;

    public static void EnableAccessibility(bool enable, bool readNotification = false)
    {
        enabled_ = enable;
        if (instance != null && instance.m_SaveEnabledState)
        {
            PlayerPrefs.SetInt(EnabledStateKey, enable ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static int GetSpeechRate() => speechRate;

    /// <summary>The plug-in's rates run from 1 to 100.</summary>
    public static void SetSpeechRate(int rate) => speechRate = Mathf.Clamp(rate, 1, 100);
}

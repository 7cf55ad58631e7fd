using UnityEngine.UI;

namespace TalreLin.TextToSpeech
{
    /// <summary>
    /// A UI text that can be read aloud: prefabs of it are created as plain Text entries (sandbox
    /// questions) whose text is then set.
    /// </summary>
    public class ReadableText : Text
    {
    }
}

using UnityEngine.UI;

namespace TalreLin.TextToSpeech
{
    /// <summary>
    /// A UI text meant to be read aloud. Its callers only use it as the prefab of Text entries
    /// (sandbox questions) whose text they set; nothing in the code reads it aloud.
    /// </summary>
    public class ReadableText : Text
    {
    }
}

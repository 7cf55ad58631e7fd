// Stand-in additions for part 001 (account services, second round), written for this project from its callers: the frame
// driver's keyboard, so that a driver (host or test) can press a key that the code reads with Input.GetKeyDown/GetKey/GetKeyUp;
// and its mouse buttons, read with Input.GetMouseButtonDown/GetMouseButton/GetMouseButtonUp.
namespace UnityEngine
{
    public static partial class Input
    {
        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) { s_Held.Add(key); s_Down.Add(key); s_Up.Remove(key); }
            else { s_Held.Remove(key); s_Down.Remove(key); s_Up.Add(key); }
        }

        static readonly int[] s_ButtonFrame = new int[3];

        /// <summary>A button pressed or released between frames is down (or up) during the next frame only.</summary>
        internal static void SetMouseButton(int button, bool pressed)
        {
            s_ButtonHeld[button] = s_ButtonDown[button] = pressed;
            s_ButtonUp[button] = !pressed;
            s_ButtonFrame[button] = Time.frameCount + 1;
        }

        static bool ThisFrame(int button) => s_ButtonFrame[button] == Time.frameCount;
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The driver's keyboard: a key is down (and held) from Press until Release, then up.</summary>
    public static class Keyboard
    {
        public static void Press(KeyCode key) => Input.SetKey(key, true);
        public static void Release(KeyCode key) => Input.SetKey(key, false);
    }

    /// <summary>The driver's mouse: a button is held from Press until Release, down the frame after Press and up the frame
    /// after Release; it points at Input.mousePosition.</summary>
    public static class Mouse
    {
        public static void Press(int button = 0) => Input.SetMouseButton(button, true);
        public static void Release(int button = 0) => Input.SetMouseButton(button, false);
    }
}

namespace UnityEngine.UI
{
    public partial class Text
    {
        /// <summary>Best fit with the stand-in's glyph metrics (fontSize*0.6 wide, fontSize high, lines only at line breaks):
        /// the largest size from resizeTextMaxSize down to resizeTextMinSize at which the text fits its rect.</summary>
        internal int BestFitSize()
        {
            if (!resizeTextForBestFit) return fontSize;
            var lines = text.Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Mathf.Max(longest, line.TrimEnd('\r').Length);
            var rect = rectTransform.rect;
            for (var size = resizeTextMaxSize; size > resizeTextMinSize; size--)
                if (longest * size * 0.6f <= rect.width && lines.Length * size <= rect.height) return size;
            return resizeTextMinSize;
        }
    }
}

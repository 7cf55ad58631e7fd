// Stand-in for the Unity UI Extensions helper that finds the canvas a UI element sits in.
// Written for this project from its caller (015 ActivityQuizViewController).
namespace UnityEngine.UI.Extensions
{
    public static partial class UIExtensionsMethods
    {
        /// <summary>The nearest Canvas on the element or one of its parents; null when there is none.</summary>
        public static Canvas GetParentCanvas(this RectTransform rectTransform)
        {
            for (Transform t = rectTransform; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null) return canvas;
            }
            return null;
        }
    }
}

using UnityEngine;

namespace TalreLin.School.Hub.Extensions
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Fills the whole parent: anchors on the four corners and no offset.
        /// </summary>
        public static RectTransform Stretch(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            return rectTransform;
        }
    }
}

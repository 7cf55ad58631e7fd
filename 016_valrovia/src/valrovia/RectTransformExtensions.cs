/*
 * Converts a RectTransform's pixel offsets into anchor fractions of its parent, and copies anchors
 * and offsets between transforms.
 */
using UnityEngine;

namespace valrovia
{
    public static class RectTransformExtensions
    {
        public static void ResetAnchoredPositions(this RectTransform rt)
        {
            RectTransform parent = rt.parent as RectTransform;
            if (parent != null)
            {
                var par_size = parent.rect.size;
                var ml = rt.anchorMin;
                var mr = rt.anchorMax;

                // Offsets become fractions of the parent size. With a parent width of 200,
                // offsetMin.x 20 adds 0.1 to anchorMin.x, and offsetMax.x -20 subtracts 0.1 from
                // anchorMax.x. The rect keeps its place once the offsets are zeroed.
                ml.x += rt.offsetMin.x / par_size.x;
                mr.x -= -rt.offsetMax.x / par_size.x;
                ml.y += rt.offsetMin.y / par_size.y;
                mr.y -= -rt.offsetMax.y / par_size.y;

                rt.anchorMin = ml;
                rt.anchorMax = mr;

                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
            }
        }

        public static void Copy(this RectTransform rt, RectTransform from, DrivenTransformProperties properties = DrivenTransformProperties.Anchors)
        {
			rt.anchorMin = from.anchorMin;
			rt.anchorMax = from.anchorMax;
			rt.offsetMin = from.offsetMin;
			rt.offsetMax = from.offsetMax;
		}
    }
}

/*
 * Stores the selected pen index in a static field and maps it to a pixel size for the drawing
 * code. On start, it also widens its own RectTransform anchors.
 */
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    public class SymmetryPen : MonoBehaviour
    {
        public static int m_CurrentPen;

        // Use this for initialization
        void Start()
        {
            m_CurrentPen = 0;
            RectTransform rtr = transform.GetComponent<RectTransform>();
            Vector2 anchorMin = rtr.anchorMin;
            Vector2 anchorMax = rtr.anchorMax;
            // Sets the anchor width to three times the anchor height, corrected for aspect ratio.
            // A height span of 0.1 on a 1920x1080 screen gives 0.1*1.778*3, which is about 0.533.
            anchorMax.x = anchorMin.x + (anchorMax.y - anchorMin.y) * Screen.width / Screen.height * 3;
            rtr.anchorMax = anchorMax;;
        }

        public void SetCurrentPen(int i)
        {
            m_CurrentPen = i;
        }

        /// <summary>
        /// Pen 0 gives 32 and pen 1 gives 8. Every other value gives 1, which selects the small
        /// capsule pen.
        /// </summary>
        public static int GetPenSize()
        {
            if (m_CurrentPen == 0)
                return 32;
            if (m_CurrentPen == 1)
                return 8;
            return 1;
        }

    }
}

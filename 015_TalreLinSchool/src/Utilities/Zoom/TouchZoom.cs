/*
 * Turns a two-finger pinch into camera zoom through ZoomCamBase.Zoom, using the change in
 * screen-space finger distance between frames. The first qualifying frame only records the
 * distance in m_LastFingerDistance; later frames zoom by the difference. Any frame without the
 * pinch condition resets m_StartZoom, so the next pinch starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Utilities.Zoom
{
    public class TouchZoom : ZoomCamBase
    {
        [Inject] private MultiTouchMgr m_TchMgr;

        [SerializeField] private List<Touchable> m_LSkippedTch = new List<Touchable>();

        private float m_LastFingerDistance;
        private const float FingerDistanceToZoomRatio = 250f;

        public bool m_SkipAllTch;

        /// <summary>
        /// Returns true, which lets the pinch proceed, when the touch manager has no current
        /// touchable, the current one is in m_LSkippedTch, or m_SkipAllTch is set.
        /// </summary>
        private bool TestCurrentTouchable()
        {
            var bShouldSkip = false;

            if (m_TchMgr.CurrentTouchable == null ||
                m_LSkippedTch.Contains(m_TchMgr.CurrentTouchable) ||
                m_SkipAllTch)
            {
                bShouldSkip = true;
            }

            return bShouldSkip;
        }

        private void Update()
        {
            // Zoom with two finger
            if (m_TchMgr.GetTouchCount() == 2 && TestCurrentTouchable())
            {
                float distance = GetMagnitude();

                if (!m_StartZoom)
                {
                    m_StartZoom = true;
                    m_LastFingerDistance = distance;
                    
                    return;
                }

                float diff = distance - m_LastFingerDistance;
                // The pixel difference is normalised by screen height and scaled by frame time:
                // fingers moving 50 px apart on a 1000 px screen at 0.02 s give 50/1000·0.02·250 =
                // 0.25, and a positive value shrinks the orthographic size.
                Zoom(diff / Screen.height * Time.deltaTime * FingerDistanceToZoomRatio);
                m_LastFingerDistance = distance;
            }
            else
            {
                m_StartZoom = false;
            }
        }

        private float GetMagnitude()
        {
            var vect = m_TchMgr.GetTouchPosFromIdx(0) - (m_TchMgr.GetTouchPosFromIdx(1));
            return vect.magnitude;
        }
    }
}

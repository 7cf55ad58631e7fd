/*
 * Scales a GameObject with a two-finger pinch, measuring finger distance in world units via
 * Camera.main. A pinch zooms only once the distance has moved more than m_Step times the baseline
 * m_StartDst. Because ZoomGOBase.Zoom adds the step to m_StartDst, the baseline then follows the
 * fingers.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Utilities.Zoom
{
    public class TouchZoomGO : ZoomGOBase
    {
        [Inject] private MultiTouchMgr m_TchMgr;

        [SerializeField] private List<Touchable> m_LSkippedTch = new List<Touchable>();

        private bool m_StartZoom;

        private bool TestCurrentTouchable()
        {
            bool vBShouldSkip = false;

            if (m_TchMgr.CurrentTouchable == null || m_LSkippedTch.Contains(m_TchMgr.CurrentTouchable))
                vBShouldSkip = true;

            return vBShouldSkip;
        }

        private void Update()
        {
            // Zoom with two finger
            if (m_TchMgr.GetTouchCount() == 2 && TestCurrentTouchable())
            {
                if (!m_StartZoom)
                {
                    m_StartZoom = true;
                    // The baseline is captured on the first frame of each pinch; leaving the pinch
                    // state clears m_StartZoom.
                    m_StartDst = GetMagnitude();
                }

                float vSubZoom = GetMagnitude() - m_StartDst;

                // With a 2-unit baseline and m_Step 0.1, moves under 0.2 units are ignored; a move
                // to 2.5 zooms by 0.5, and the baseline becomes 2.5.
                if (Mathf.Abs(vSubZoom) > m_StartDst * m_Step)
                {
                    Zoom(vSubZoom);
                }
            }
            else
            {
                m_StartZoom = false;
            }
        }

        private float GetMagnitude()
        {
            Vector3 vTch01 = Camera.main.ScreenToWorldPoint(m_TchMgr.GetTouchPosFromIdx(0));
            Vector3 vTch02 = Camera.main.ScreenToWorldPoint(m_TchMgr.GetTouchPosFromIdx(1));

            Vector3 vDirZoom = vTch01 - vTch02;

            return vDirZoom.magnitude;
        }
    }
}

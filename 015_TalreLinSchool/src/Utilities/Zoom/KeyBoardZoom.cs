/*
 * Zooms the camera each frame while any configured key is held: keys in m_LKeyIn pass +m_Step and
 * keys in m_LKeyOut pass −m_Step to ZoomCamBase.Zoom, so holding keys from both lists applies both
 * and they cancel. The step is applied per frame, not scaled by time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Utilities.Zoom
{
    public class KeyBoardZoom : ZoomCamBase
    {
        [SerializeField] protected List<KeyCode> m_LKeyIn = new List<KeyCode>();
        [SerializeField] protected List<KeyCode> m_LKeyOut = new List<KeyCode>();

        private void Update()
        {
            if (Zoom_LL(m_LKeyIn))
                Zoom(m_Step);
            if (Zoom_LL(m_LKeyOut))
                Zoom(-m_Step);
        }

        private bool Zoom_LL(List<KeyCode> _lKey)
        {
            bool vBRet = false;
            for (int i = 0; i < _lKey.Count; i++)
            {
                if (Input.GetKey(_lKey[i]))
                {
                    vBRet = true;
                    break;
                }
            }
            return vBRet;
        }
    }
}

/*
 * Keyboard driver for ZoomGOBase: each frame, any held key from m_LKeyIn calls Zoom(+m_Step) and
 * any from m_LKeyOut calls Zoom(−m_Step), so the scale changes per frame, not per second, and
 * holding both sets cancels out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Utilities.Zoom
{
    public class ZoomGOKB : ZoomGOBase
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

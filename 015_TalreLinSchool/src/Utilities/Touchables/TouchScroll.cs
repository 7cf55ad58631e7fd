/*
 * Feeds ScrollBase with a drag made with m_NbrFinger touches from the injected MultiTouchMgr. A
 * scroll starts when that many touches are in ClickDown or Drag state over nothing or over a
 * skipped touchable. It ends as soon as the touch count differs.
 */
using System.Collections.Generic;
using TalreLin.School.Utilities.Scroll;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Utilities.Touchables
{
    public class TouchScroll : ScrollBase
    {
        // List<Touchable> IGNORE si le04 premier est dans cette liste, pas d'action 
        // par defaut touche IGNORE
        [SerializeField]
        List<Touchable> m_LSkippedTch = new List<Touchable>();
        
        
        //Nombre de doigts pour scroller
        [SerializeField]
        int m_NbrFinger = 2;
        //default speed
        public float m_MoveFactor = 1f;
        [Inject]
        MultiTouchMgr m_TchMgr;
        
        // is Movin
        private bool m_IsMoving = false;
        /// <summary>
        /// Touch point in camera-local space, captured when the scroll started.
        /// </summary>
        private Vector3 m_AnchorPos = Vector3.zero;

        bool TestCurrentTouchable()
        {
            bool _valid = false;

            if (m_TchMgr.CurrentTouchable == null || m_LSkippedTch.Contains(m_TchMgr.CurrentTouchable))
            {
                _valid = true;
            }
            return _valid;
        }

        // Update
        private void Update()
        {
            if (!m_IsMoving && m_TchMgr.GetTouchCount() == m_NbrFinger)
            {
                if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown || m_TchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
                {
                    if (TestCurrentTouchable())
                    {
                        m_AnchorPos = m_Cam.transform.InverseTransformPoint(m_TchMgr.MouseWorld());
                        m_IsMoving = true;
                        if(m_GoToScroll != null)
                        {
                            m_GoAnchorPos = m_GoToScroll.transform.position;
                        }

                        OnScrollStart();
                    }
                }
            }
            
            // Any change in the touch count, up or down, ends the scroll and fires OnScrollEnd;
            // restarting needs the exact count again.
            if (m_IsMoving && m_TchMgr.GetTouchCount() != m_NbrFinger)
            {
                m_IsMoving = false;
                OnScrollEnd();
            }
            if (m_IsMoving)
            {
                // The anchor is never advanced here, so this is the total camera-local
                // displacement since the scroll began, which matches Move_LL's offset-from-anchor
                // use.
                Vector3 _AnchorDiff = m_Cam.transform.InverseTransformPoint(m_TchMgr.MouseWorld()) - m_AnchorPos;
                Vector3 _AnchorDelta = _AnchorDiff * m_MoveFactor;
                
                Move_LL(_AnchorDelta);
            }
        }
    }
}

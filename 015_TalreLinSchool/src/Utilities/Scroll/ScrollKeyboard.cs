/*
 * Drives ScrollBase from held keys. Each frame it adds or subtracts m_Step per axis for the key
 * lists that have a key held. While any key is held it grows an accumulated offset and passes it
 * to Move_LL. Releasing all keys resets the offset and ends the scroll.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Utilities.Scroll
{
    public class ScrollKeyBoard : ScrollBase
    {
        [SerializeField]
        protected List<KeyCode> m_LKeyXP = new List<KeyCode>();
        [SerializeField]
        protected List<KeyCode> m_LKeyXN = new List<KeyCode>();

        [SerializeField]
        protected List<KeyCode> m_LKeyYP = new List<KeyCode>();
        [SerializeField]
        protected List<KeyCode> m_LKeyYN = new List<KeyCode>();

        [SerializeField]
        protected List<KeyCode> m_LKeyZP = new List<KeyCode>();
        [SerializeField]
        protected List<KeyCode> m_LKeyZN = new List<KeyCode>();

        [SerializeField]
        float m_Step = 0.75F;
        
        Vector3 m_ScrollDir = Vector3.zero;

        private bool m_IsMoving;
        
        // Update
        private void Update()
        {
            Vector3 _VscrollDir = Vector3.zero;
            
            // Opposite keys on one axis cancel: holding an X+ key and an X- key leaves x at 0.
            if(Scroll_LL(m_LKeyXP))
            {
                _VscrollDir.x += m_Step;
            }
            if(Scroll_LL(m_LKeyXN))
            {
                _VscrollDir.x -= m_Step;
            }
            if(Scroll_LL(m_LKeyYP))
            {
                _VscrollDir.y += m_Step;
            }
            if(Scroll_LL(m_LKeyYN))
            {
                _VscrollDir.y -= m_Step;
            }
            if(Scroll_LL(m_LKeyZP))
            {
                _VscrollDir.z += m_Step;
            }
            if(Scroll_LL(m_LKeyZN))
            {
                _VscrollDir.z -= m_Step;
            }
            
            //scroll
            if(_VscrollDir != Vector3.zero)
            {
                if(!m_IsMoving)
                {
                    // Seeding with this frame's step and then adding it again below makes the
                    // first offset twice the step. With m_Step 0.75 and one key held, the offsets
                    // run 1.5, 2.25, 3.0.
                    m_ScrollDir = _VscrollDir;
                    m_IsMoving = true;
                    if(m_GoToScroll != null)
                    {
                        m_GoAnchorPos = m_GoToScroll.transform.position;
                    }

                    OnScrollStart();
                }
                // The offset grows every frame the keys stay held, because Move_LL positions from
                // the anchor rather than adding to the current position.
                m_ScrollDir += _VscrollDir;
                Move_LL(m_ScrollDir);
            }
            else if(m_IsMoving)
            {
                m_ScrollDir = Vector3.zero;
                m_IsMoving = false;
                OnScrollEnd();
            }
        }

        
        /// <summary>
        /// Returns true as soon as any key in the list is held; an empty list never triggers.
        /// </summary>
        private bool Scroll_LL(List<KeyCode> _lKey)
        {
            bool _Vvalid = false;
            
            for(int idx = 0; idx < _lKey.Count; ++idx)
            {
                if(Input.GetKey(_lKey[idx]))
                {
                    _Vvalid = true;
                    break;
                }
            }
            return _Vvalid;
        }
    }
}

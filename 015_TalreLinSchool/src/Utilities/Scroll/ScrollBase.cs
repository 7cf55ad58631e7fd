/*
 * Shared base for scroll inputs. Subclasses call OnScrollStart and record the scrolled object's
 * position in m_GoAnchorPos, then feed Move_LL an offset from that anchor each frame and call
 * OnScrollEnd when the scroll stops. Move_LL zeroes locked axes, places the target at the anchor
 * plus the offset, clamped on each bounded axis, and raises the scroll callbacks with the filtered
 * offset.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.Scroll
{
    public class ScrollBase : MonoBehaviour
    {
        //Quelles axes peuvent être bougés
        [SerializeField]
        protected Vector3 m_DragAxis = Vector3.one;

        //Quelles axes sont borné
        [SerializeField]
        protected Vector3 m_Born = Vector3.one;
        [SerializeField]
        protected Vector3 m_BornMax = Vector3.zero;
        [SerializeField]
        protected Vector3 m_BornMin = Vector3.zero;

        //cam
        [SerializeField]
        protected Camera m_Cam;


        public EventVoid m_EvtScrollStart;
        public EventVoid m_EvtScrollEnd;
        public EventVoid m_EvtScroll;
        
        public EventV3 m_EvtScrollV3;
        public System.Action<Vector3> m_OnScroll;
        
        public event System.Action m_OnScrollStart;
        public event System.Action m_OnScrollEnd;
        
        [SerializeField]
        protected GameObject m_GoToScroll;
        /// <summary>
        /// Position of m_GoToScroll when a scroll began. Move_LL treats its argument as an offset
        /// from here, not as a per-frame delta.
        /// </summary>
        protected Vector3 m_GoAnchorPos =  Vector3.zero;

        private void Start()
        {
            if (m_Cam == null)
            {
                m_Cam = Camera.main;
            }
        }


        /// <summary>
        /// An axis is locked only when its m_DragAxis component is exactly zero; any other value,
        /// even a negative one, lets the full offset through. Example: dir (2,3,1) with m_DragAxis
        /// (1,0,1) gives (2,0,1).
        /// </summary>
        public virtual void Move_LL(Vector3 _dir)
        {
            Vector3 _realDir = _dir;
            if (m_DragAxis.x == 0f)
            {
                _realDir.x = 0f;
            }
            if (m_DragAxis.y == 0f)
            {
                _realDir.y = 0f;
            }
            if (m_DragAxis.z == 0f)
            {
                _realDir.z = 0f;
            }
            if (m_GoToScroll != null)
            {
                Vector3 _NewPos = m_GoAnchorPos + _realDir;

                _NewPos = Born_LL(_NewPos);
                
                m_GoToScroll.transform.position = _NewPos;
            }
            // Callbacks receive the filtered offset even when there is no object to move.
            if (m_OnScroll != null) { m_OnScroll(_realDir); }
            if (m_EvtScroll != null) { m_EvtScroll.Invoke(); }
            if (m_EvtScrollV3 != null) { m_EvtScrollV3.Invoke(_realDir); }
        }

        /// <summary>
        /// Clamps each axis whose m_Born component is non-zero to the range from m_BornMin to
        /// m_BornMax. With both left at zero, a bounded axis is pinned at 0.
        /// </summary>
        protected virtual Vector3 Born_LL(Vector3 _pos)
        {
            Vector3 _pos_ = _pos;
            if (m_Born.x != 0f)
            {
                _pos_.x = Mathf.Clamp(_pos_.x, m_BornMin.x, m_BornMax.x);
            }
            if (m_Born.y != 0f)
            {
                _pos_.y = Mathf.Clamp(_pos_.y, m_BornMin.y, m_BornMax.y);
            }
            if (m_Born.z != 0f)
            {
                _pos_.z = Mathf.Clamp(_pos_.z, m_BornMin.z, m_BornMax.z);
            }

            return _pos_;
        }

        public void Born()
        {
            Vector3 _CurPos = m_Cam.transform.position;

            Born_LL(_CurPos);
        }

        public Vector3 GetBornMin()
        {
            return m_BornMin;
        }

        public void SetBornMin(Vector3 V)
        {
            m_BornMin = V;
        }

        protected void OnScrollStart()
        {
            m_OnScrollStart?.Invoke();
            m_EvtScrollStart?.Invoke();
        }

        protected void OnScrollEnd()
        {
            m_OnScrollEnd?.Invoke();
            m_EvtScrollEnd?.Invoke();
        }
    }
}

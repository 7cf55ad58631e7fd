/*
 * Pans the camera with a two-finger drag reported by the injected MultiTouchMgr. Update starts a
 * pan when two touches are in ClickDown or Drag state and no blocking touchable is under them. It
 * then calls Move_LL every frame until fewer than two touches remain. Move_LL moves the camera
 * opposite to the touch point's change in camera-local space and clamps the result so the
 * orthographic view stays inside the bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Utilities.Touchables
{
    /// <summary>
    /// Move par déplacement 'anobject'
    /// Par defaut quand ya 2 doigts dans la zone
    /// </summary>
    public class TouchMove : MonoBehaviour
    {
        // List<Touchable> IGNORE si le04 premier est dans cette liste, pas d'action 
        // par defaut touche IGNORE
        [SerializeField]
        List<Touchable> m_LSkippedTch = new List<Touchable>();
        
        
        //Quelles axes peuvent être bougés
        [SerializeField]
        Vector3 m_DragAxis = Vector3.one;

        //Quelles axes sont borné
        [SerializeField]
        Vector3 m_Born = Vector3.one;
        [SerializeField]
        Vector3 m_BornMax = Vector3.zero;
        [SerializeField]
        Vector3 m_BornMin = Vector3.zero;

        [Inject]
        MultiTouchMgr m_TchMgr;

        //cam
        [SerializeField]
        Camera m_Cam;

        private void Start()
        {
            if (m_Cam == null)
            {
                m_Cam = Camera.main;
            }
        }


        bool m_IsMoving = false;
        public float m_MoveFactor = 1f;
        Vector3 m_AnchorPos = Vector3.zero;
        Vector3 m_CamStartPos = Vector3.zero;
        private void Move_LL()
        {
            //direction du mouvemt 
            Vector3 _NewPos = m_Cam.transform.position;
            // Takes the touch point in camera-local space minus the previous frame's point, so
            // only this frame's motion is applied.
            Vector3 m_AnchorDelta = m_Cam.transform.InverseTransformPoint(m_TchMgr.MouseWorld()) - m_AnchorPos;

            _NewPos += (-m_AnchorDelta) * m_MoveFactor;
            // Advancing the anchor by the delta keeps each frame incremental; without it the
            // camera would keep drifting while the fingers hold still.
            m_AnchorPos += m_AnchorDelta;

            // Locked axes snap back to where the camera was when the pan began, not to its
            // previous frame.
            if (m_DragAxis.x == 0f)
            {
                _NewPos.x = m_CamStartPos.x;
            }
            if (m_DragAxis.y == 0f)
            {
                _NewPos.y = m_CamStartPos.y;
            }
            if (m_DragAxis.z == 0f)
            {
                _NewPos.z = m_CamStartPos.z;
            }

            _NewPos = Born_LL(_NewPos);
            m_Cam.transform.position = _NewPos;
        }

        /// <summary>
        /// Uses the half-extents of the orthographic view, so x stays between m_BornMin.x + width
        /// and m_BornMax.x - width. Example: size 5, aspect 2 and bounds -20 to 20 keep x between
        /// -10 and 10.
        /// </summary>
        private Vector3 Born_LL(Vector3 _pos)
        {
            float _heigth = m_Cam.orthographicSize;
            float _width = _heigth * m_Cam.aspect;
            Vector3 _pos_ = _pos;
            if (m_Born.x != 0f)
            {
                _pos_.x = Mathf.Clamp(_pos_.x, m_BornMin.x + _width, m_BornMax.x - _width);
            }
            if (m_Born.y != 0f)
            {
                _pos_.y = Mathf.Clamp(_pos_.y, m_BornMin.y + _heigth, m_BornMax.y - _heigth);
            }
            if (m_Born.z != 0f)
            {
                _pos_.z = Mathf.Clamp(_pos_.z, m_BornMin.z, m_BornMax.z);
            }

            return _pos_;
        }

        public void Born()
        {
            m_Cam.transform.position = Born_LL(m_Cam.transform.position);
        }

        bool TestCurrentTouchable()
        {
            bool _valid = false;

            // The touch is valid when nothing is touched or when the touched item is in the
            // skipped list.
            if (m_TchMgr.CurrentTouchable == null || m_LSkippedTch.Contains(m_TchMgr.CurrentTouchable))
            {
                _valid = true;
            }
            return _valid;
        }

        private void Update()
        {
           if (!m_IsMoving && m_TchMgr.GetTouchCount() == 2)
            {
                
                if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown || m_TchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
                {
                    if (TestCurrentTouchable())
                    {
                        m_AnchorPos = m_Cam.transform.InverseTransformPoint(m_TchMgr.MouseWorld());
                        m_IsMoving = true;
                        m_CamStartPos = m_Cam.transform.position;
                    }
                }
            }
            
            //stop move
            if (m_IsMoving && m_TchMgr.GetTouchCount() < 2)
            {
                // Dropping below two touches ends the pan. A new pan needs two touches again and
                // captures a fresh anchor.
                m_IsMoving = false;
            }

            if (m_IsMoving)
            {
                Move_LL();
            }
        }
    }
}

/*
 * Keeps the BoxCollider on this GameObject moved to the camera's position and sized to the
 * camera's orthographic view, shrunk by padding. Start caches the collider before the first Fill.
 * LateUpdate refits it every frame while m_FillAtRuntime is set, so camera moves and aspect
 * changes are followed.
 */
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.Template
{
    public class AppGameBorn : MonoBehaviour
    {
        public Camera m_Cam;
        public bool m_UseMainCam = true;
        public bool m_FillAtRuntime = true;
        public bool m_ForceOnY;
        public int m_MinY = -1, m_MaxY = -1;
        public RectOffset padding = new RectOffset();

        BoxCollider m_Box;


        void Start()
        {
            m_Box = gameObject.GetComponent<BoxCollider>();
            Fill();
        }

        void LateUpdate()
        {
            if(m_FillAtRuntime) Fill();
        }

        public void Fill()
        {
            if (m_UseMainCam) m_Cam = Camera.main;
            var 
            pos = m_Cam.transform.position;
            if (m_ForceOnY) pos.y = (m_MinY + m_MaxY) / 2f;
            transform.position = pos;
            var size = m_Cam.orthographicSize * m_Cam.aspect * 2f;
            var sizeY = m_Cam.orthographicSize * 2f;
            if (m_ForceOnY) sizeY = m_MaxY - m_MinY;
            m_Box.size = new Vector3(size - padding.left - padding.right, sizeY - padding.top - padding.bottom, 1000);
            // Shifts the box by half the padding difference. With orthographicSize 5, aspect 1.6
            // and left padding 2, the width is 16 - 2 = 14 and the centre x is 1, so the box spans
            // -6 to 8 inside the view's -8 to 8.
            m_Box.center = new Vector3((padding.left - padding.right) * 0.5f, (padding.bottom - padding.top) * 0.5f, 0);
        }
    }
}

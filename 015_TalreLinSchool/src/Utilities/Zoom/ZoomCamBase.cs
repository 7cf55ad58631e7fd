/*
 * Shared base for camera zoom inputs: Awake wraps Camera.main in a CameraZoomer with this
 * component's bounds, and subclasses call Zoom with a step. Zoom applies the clamped size, copies
 * it to additionalCameras, optionally pins the view's bottom edge to a ground line, then raises
 * both m_OnZoom and m_EvtZoom.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.Zoom
{
    public class ZoomCamBase : MonoBehaviour
    {
        [SerializeField] protected float m_ZoomMax = 10f;
        [SerializeField] protected float m_ZooMin = 20f;
        [SerializeField] protected Camera[] additionalCameras;

        public float m_Step = 0.1f;

        protected CameraZoomer m_CamZoom;

        public CameraZoomer CamZoomer
        { get { return m_CamZoom; } }

        protected bool m_StartZoom;
        protected float m_StartDst;

        public bool m_ForceGround;
        public float m_Ground;

        public System.Action m_OnZoom;
        public UnityEngine.Events.UnityEvent m_EvtZoom;

        /// <summary>
        /// Camera.main is read only here, so a camera tagged MainCamera must exist when this
        /// component wakes; m_ZooMin becomes the upper size bound and m_ZoomMax the lower one.
        /// </summary>
        private void Awake()
        {
            m_CamZoom = new CameraZoomer(Camera.main);
            m_CamZoom.m_ZoomMin = m_ZooMin;
            m_CamZoom.m_ZoomMax = m_ZoomMax;
        }

        public virtual void SetZoomBorn(float _min, float _max)
        {
            m_CamZoom.m_ZoomMin = _min;
            m_CamZoom.m_ZoomMax = _max;

            m_ZooMin = _min;
            m_ZoomMax = _max;
        }

        public virtual void Zoom(float _step)
        {
            // Subtracting the step means positive steps zoom in: size 10 with step 0.5 becomes 9.5
            // before clamping.
            m_CamZoom.Zoom_LL(m_CamZoom.Cam.orthographicSize - _step);

            foreach (var additionalCamera in additionalCameras)
            {
                additionalCamera.orthographicSize = m_CamZoom.Cam.orthographicSize;
            }

            ComputeCamPos();

            if (m_OnZoom != null)
                m_OnZoom.Invoke();

            if (m_EvtZoom != null)
                m_EvtZoom.Invoke();
        }

        protected virtual void ComputeCamPos()
        {
            if (m_ForceGround)
            {
                Vector3 vPos = m_CamZoom.Cam.transform.position;
                // An orthographic size is half the view height, so setting y to m_Ground plus that
                // size puts the view's bottom edge on m_Ground.
                vPos.y = m_Ground + m_CamZoom.Cam.orthographicSize;
                m_CamZoom.Cam.transform.position = vPos;
            }
        }
    }
}

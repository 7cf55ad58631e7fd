/*
 * Wraps a camera and sets its orthographic size through one clamped setter; ZoomIn subtracts the
 * absolute step and ZoomOut adds it.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.Zoom
{
    public class CameraZoomer
    {
        public float m_ZoomMax = 5f;
        public float m_ZoomMin = 20f;
        public float m_StepTest = 0.1f;

        public Camera Cam { get; }

        public CameraZoomer(Camera _cam)
        {
            Cam = _cam;
        }

        public void Zoom_LL(float _zoom)
        {
            // m_ZoomMax is the lower clamp bound, so the defaults keep the size within 5..20: a
            // request of 3 yields 5.
            float vSclFinal = Mathf.Clamp(_zoom, m_ZoomMax, m_ZoomMin);
            Cam.orthographicSize = vSclFinal;
        }

        public void ZoomIn(float _v)
        {
            Zoom_LL(Cam.orthographicSize - Mathf.Abs(_v));
        }

        public void ZoomOut(float _v)
        {
            Zoom_LL(Cam.orthographicSize + Mathf.Abs(_v));
        }
    }
}

/*
 * Zooms by changing a target GameObject's local scale within bounds fixed at Awake, then raises
 * m_OnZoom and m_EvtZoom. The bounds are the starting scale, or m_ForceZoomOri when m_ForceOri is
 * set, multiplied by m_ZoomMin and m_ZoomMax.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.Zoom
{
    public class ZoomGOBase : MonoBehaviour
    {
        [SerializeField] protected GameObject m_GoToScale;

        [SerializeField] protected float m_ZoomMin = 0.1f;
        [SerializeField] protected float m_ZoomMax = 2f;

        protected Vector3 m_ZoomMinV3 = Vector3.zero;
        protected Vector3 m_ZoomMaxV3 = Vector3.zero;

        public float m_Step = 0.1f;
        public float m_FactorScl = 1f;

        [SerializeField] protected Vector3 m_ForceZoomOri = Vector3.one;

        protected float m_StartDst;

        public System.Action m_OnZoom;
        public UnityEngine.Events.UnityEvent m_EvtZoom;

        [SerializeField] protected bool m_ForceOri;

        private void Awake()
        {
            // m_GoToScale must be assigned before Awake runs, even though Zoom itself tolerates
            // null.
            Vector3 vV3Scl = m_GoToScale.transform.localScale;

            if (m_ForceOri)
                vV3Scl = m_ForceZoomOri;

            m_ZoomMinV3 = vV3Scl * m_ZoomMin;
            m_ZoomMaxV3 = vV3Scl * m_ZoomMax;
        }

        public virtual void Zoom(float _step)
        {
            if (m_GoToScale != null)
            {
                Vector3 vScale = m_GoToScale.transform.localScale;
                // The step moves along the scale's own direction, keeping the x:y proportions:
                // scale (1,1,1) with step 0.1 and factor 1 adds about 0.0577 to each axis, since
                // the normalized vector includes z. The result is then clamped and z is forced to
                // 1.
                vScale += vScale.normalized * _step * m_FactorScl;
                vScale.x = Mathf.Clamp(vScale.x, m_ZoomMinV3.x, m_ZoomMaxV3.x);
                vScale.y = Mathf.Clamp(vScale.y, m_ZoomMinV3.y, m_ZoomMaxV3.y);
                vScale.z = 1f;
                m_GoToScale.transform.localScale = vScale;
            }

            if (m_OnZoom != null)
                m_OnZoom.Invoke();

            if (m_EvtZoom != null)
                m_EvtZoom.Invoke();


            // m_StartDst accumulates every applied step, which lets a pinch subclass move its
            // reference distance along with the zoom.
            m_StartDst += _step;
        }
        /// <summary>
        /// Overrides only the x and y lower bounds computed in Awake; later Zoom calls clamp
        /// against the new value.
        /// </summary>
        public void SetScaleMin(float ScaleLimit)
        {
            // Set zoom out maximum scale
            m_ZoomMinV3.x = m_ZoomMinV3.y = ScaleLimit;
        }

    }
}

/*
 * Plays two short decaying animations on the object it sits on: a scale bounce and a side-to-side
 * wobble around z. StartBounce or StartNoNo sets a flag and stamps the shared start time, and
 * Update then drives each flagged animation until m_TimeBounceLength has passed. The resting scale
 * is read in Start and can be read again with CopyScale, and both animations are computed from it.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeBounce : MonoBehaviour
    {
        private Vector3 m_StartScale = Vector3.one;

        /// <summary>
        /// Length in seconds of both animations; the decay below is scaled by it, so changing it
        /// stretches the whole motion.
        /// </summary>
        private readonly float m_TimeBounceLength = 0.5F;
        private readonly float m_BounceStrength = 1.15F;
        private readonly float m_NoNoStrength = 45F;

        /// <summary>
        /// Both animations share this, so starting one while the other runs restarts the other's
        /// clock too.
        /// </summary>
        float m_StartTime;
        bool m_DoBounce;
        bool m_DoNoNo;
        #region Mono Behaviour
        // Use this for initialization
        void Start()
        {
            m_StartScale = transform.localScale;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_DoBounce)
            {
                Vector3 tScale = Vector3.one;
                var elapsed = Time.time - m_StartTime;
                if (elapsed > m_TimeBounceLength)
                {
                    m_DoBounce = false;
                    tScale = m_StartScale;
                }
                else
                {
                    // Damped sine with about 3.5 cycles over the length, decaying to e^-3 of its
                    // size at the end. Example at 0.5 s length and elapsed 0.0357: the sine
                    // argument is about 1.57, giving sine 1, and the decay is about 0.81, so the
                    // scale is about 1.93 times the start x.
                    var scale = m_StartScale.x *
                             (1.0f + m_BounceStrength * Mathf.Sin(elapsed * 7.0f * 3.14f / m_TimeBounceLength) *
                              Mathf.Exp(-elapsed / m_TimeBounceLength * 3.0f));
                    // Both x and y use the start x, and z is fixed at 1, so a non-uniform start
                    // scale becomes uniform while bouncing.
                    tScale = new Vector3(scale, scale, 1.0f);
                }
                gameObject.transform.localScale = tScale;
            }

            if (m_DoNoNo)
            {
                Vector3 tAngles = Vector3.zero;
                var elapsed = Time.time - m_StartTime;
                if (elapsed > m_TimeBounceLength)
                {
                    // tAngles stays zero on this branch, so the assignment below snaps the
                    // rotation back to zero when the wobble ends.
                    m_DoNoNo = false;
                }
                else
                {
                    var angle = m_StartScale.x * (1.0f + m_NoNoStrength * Mathf.Sin(elapsed * 7.0f * 3.14f / m_TimeBounceLength) *
                             Mathf.Exp(-elapsed / m_TimeBounceLength * 3.0f));
                    // The angle is in degrees on z, starting at up to about 45 degrees
                    // times the x scale.
                    tAngles = new Vector3(0.0f, 0.0f, angle);
                }
                gameObject.transform.eulerAngles = tAngles;
            }
        }
        #endregion

        /// <summary>
        /// Call after changing localScale elsewhere, so later bounces oscillate around the new size
        /// and not the one read in Start.
        /// </summary>
        public void CopyScale()
        {
            m_StartScale = transform.localScale;
        }

        public void StartBounce()
        {
            m_DoBounce = true;
            m_StartTime = Time.time;
        }

        public void StartNoNo()
        {
            m_DoNoNo = true;
            m_StartTime = Time.time;
        }
    }
}

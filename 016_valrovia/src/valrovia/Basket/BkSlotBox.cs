/*
 * Animates an open/close flip-book by enabling one child sprite at a time over m_OpeningLength
 * seconds, and toggles a particle effect tinted with the current model's color. Open records a
 * start time and raises a moving flag. Update then maps elapsed time to a frame index, counting
 * forward when opening and backward when closing, and drops the flag once the duration has passed.
 * Reversing mid-animation rebases the start time so the animation carries on from the current
 * frame instead of jumping.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
    public class BkSlotBox : MonoBehaviour
    {
        public SpriteRenderer[] m_ASprite;
        private bool m_IsOpen;
        public float m_OpeningLength = 0.4f;

        public GameObject m_ParticuleWriting;
        public bool DoTest;
        private bool m_IsMoving;
        private float m_StartTime;

        // Use this for initialization
        private void Start()
        {
            m_IsOpen = false;
            m_IsMoving = false;
            m_ParticuleWriting.SetActive(false);
        }

        // Update is called once per frame
        private void Update()
        {
            // Inspector toggle: flips the state once, then resets itself.
            if (DoTest)
            {
                Open(!m_IsOpen);
                DoTest = false;
            }
            if (m_IsMoving)
            {
                float Dt = Time.time - m_StartTime;
                // Frame index is the elapsed fraction times the sprite count, clamped to
                // 0..Length-1: with 4 sprites and 0.4 s, Dt 0.15 gives ceil(1.5) = 2.
                int Frame = Mathf.CeilToInt((Dt / m_OpeningLength) * m_ASprite.Length);
                Frame = Frame >= m_ASprite.Length ? m_ASprite.Length - 1 : (Frame < 0 ? 0 : Frame);
                if (!m_IsOpen)
                {
                    // Closing walks the same frames in reverse order.
                    Frame = m_ASprite.Length - 1 - Frame;
                }
                for (int i = 0; i < m_ASprite.Length; i++)
                {
                    m_ASprite[i].gameObject.SetActive(i == Frame);
                }
                if (Dt >= m_OpeningLength)
                {
                    m_IsMoving = false;
                }
            }
        }

        public void Open(bool _b)
        {
            if (m_IsOpen == _b)
            {
                return;
            }
            m_IsOpen = _b;
            if (m_IsMoving)
            {
                // Rebases the start so the new elapsed time equals what the interrupted run had
                // left: a close started at t=0 (0.4 s) and reversed at t=0.3 leaves 0.1 s, so
                // opening resumes at an elapsed time of 0.1 s.
                float Dt = m_StartTime + m_OpeningLength - Time.time;
                m_StartTime = Time.time - Dt;
            }
            else
            {
                m_StartTime = Time.time;
            }
            m_IsMoving = true;
        }

        public void DoShine(bool _b)
        {
            m_ParticuleWriting.SetActive(_b);
            if (_b)
            {
                foreach (var ps in m_ParticuleWriting.transform.GetComponentsInChildren<ParticleSystem>())
                {
                    var psColl = ps.main;
                    psColl.startColor = BkBasket2.Inst.GetCurrentModel().GetColor();
                }
            }
        }

        public bool IsClosedAndNotMoving()
        {
            return !m_IsOpen && !m_IsMoving;
        }
    }
}

/*
 * Shows a hand sprite for a finger count clamped to 0 to 5, using sprite count minus one from
 * m_LFingers and no sprite at zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class Patti : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_SprtRnd;

        [SerializeField]
        private List<Sprite> m_LFingers = new List<Sprite>();

        private int m_CurrentFinger = 0;
        public int CurrentFinger
        {
            get { return m_CurrentFinger; }
        }
        public void SetFinger(int _fingers)
        {
            m_CurrentFinger = Mathf.Clamp(_fingers, 0, 5);
            // Five fingers reads index 4, so the list needs five sprites.
            if (m_CurrentFinger > 0) m_SprtRnd.sprite = m_LFingers[m_CurrentFinger - 1];
            else m_SprtRnd.sprite = null;
        }
    }
}

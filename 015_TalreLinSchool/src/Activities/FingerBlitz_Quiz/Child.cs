/*
 * Shows one figure holding up between zero and ten fingers, with a face picked from a sprite list.
 * SetValue rounds and clamps the value, then Compute turns on that many finger objects and records
 * them in the inherited m_LChild list, so callers can collect exactly the raised fingers.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.FingerBlitz_Quiz
{
    public class Child : ValuableBase
    {
        [SerializeField]
        private SpriteRenderer m_SpRd;


        private void Awake()
        {
            m_SpRd.sprite = AppUtils.GetElt(m_LFaces, false);
            // Index 4 requires at least five sprites in m_LFaces.
            SetFace(4);
        }

        public void SetFace(int _idx)
        {
            m_SpRd.sprite = m_LFaces[_idx];
        }

        public int FaceLength
        {
            get
            {
                return m_LFaces.Count;
            }
        }

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            // Rounds, then clamps into 0..10, so 7.6 becomes 8 and 14 becomes 10.
            int lValue = Mathf.Clamp(Mathf.RoundToInt(_value), 0, 10);
            base.SetValue(lValue, _valueMax);
            Compute();
        }

        [SerializeField]
        private List<GameObject> m_LFingers = new List<GameObject>();

        /// <summary>
        /// Hides every finger first so that a lower value after a higher one leaves no stale
        /// fingers raised; needs at least IntValue entries in m_LFingers.
        /// </summary>
        private void Compute()
        {
            m_LChild.Clear();
            m_LFingers.ForEach((Go) =>
            {
                Go.SetActive(false);
            });

            for (int idx = 0; idx < IntValue; idx++)
            {
                m_LFingers[idx].SetActive(true);
                m_LChild.Add(m_LFingers[idx]);
            }
        }

        [SerializeField]
        private List<Sprite> m_LFaces = new List<Sprite>();
    }
}

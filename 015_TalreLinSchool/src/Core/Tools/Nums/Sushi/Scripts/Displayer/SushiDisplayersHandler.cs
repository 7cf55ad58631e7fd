/*
 * Holds a pair of factors and a current displayer chosen from a list. It draws the factors with
 * that displayer, or clears every displayer when either factor is zero. Switching displayers
 * clears all of them, then redraws the stored factors with the new one. NextDisplayer cycles
 * through the list in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiDisplayersHandler : MonoBehaviour
    {
        public int Multiplier { get { return multiplier; } }
        public int Multiplicand { get { return multiplicand; } }
        public SushiDisplayer CurrentDisplayer { get { return m_Displayer; } }

        [SerializeField] protected List<SushiDisplayer> displayers;

        [SerializeField] protected SushiDisplayer m_Displayer;

        protected int multiplier;
        protected int multiplicand;

        private void Awake()
        {
            // No factors are set at Awake, so this first SetDisplayer call only clears the
            // displayers.
            Init();
        }

        protected virtual void Init()
        {
            SetDisplayer(m_Displayer);
        }

        /// <summary>
        /// The factors are stored even when zero, so a later displayer switch redraws with whatever
        /// was last given.
        /// </summary>
        public virtual void SetValue(int _multiplier, int _multiplicand)
        {
            multiplier = _multiplier;
            multiplicand = _multiplicand;

            if (multiplier != 0 && _multiplicand != 0)
            {
                m_Displayer.Compute(multiplier, multiplicand);
            }
            else
            {
                Clear();
            }
        }
        
        /// <summary>
        /// Clearing comes first, so the previous displayer's drawing is removed before the new one
        /// draws the stored factors.
        /// </summary>
        public virtual void SetDisplayer(SushiDisplayer _displayer)
        {
            Clear();
            m_Displayer = _displayer;
            SetValue(multiplier, multiplicand);
        }

        /// <summary>
        /// A type with no matching displayer leaves the current one in place.
        /// </summary>
        public virtual void SetDisplayer(SushiDisplayerType _displayerType)
        {
            for (int i = 0; i < displayers.Count; i++)
            {
                if (displayers[i].DisplayerType == _displayerType)
                {
                    SetDisplayer(displayers[i]);
                    return;
                }
            }
        }

        public bool HasDusplayType(SushiDisplayerType _displayerType)
        {
            bool _hasType = false;
            for (int i = 0; i < displayers.Count; i++)
            {
                if (displayers[i].DisplayerType == _displayerType)
                {
                    _hasType = true;
                    break;
                }
            }

            return _hasType;
        }

        public void NextDisplayer()
        {
            // IndexOf returns -1 when the current displayer is not in the list, which makes the
            // next index 0. Otherwise the index wraps, so with three displayers the one after
            // index 2 is index 0.
            int _index = displayers.IndexOf(m_Displayer);
            _index = (_index + 1) % displayers.Count;
            SetDisplayer(displayers[_index]);
        }

        public void Clear()
        {
            for (int i = 0; i < displayers.Count; i++)
            {
                displayers[i].Clear();
            }
        }
    }
}

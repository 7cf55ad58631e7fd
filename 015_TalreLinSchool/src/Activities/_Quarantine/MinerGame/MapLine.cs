/*
 * Draws a small number line showing the mine's bounds, one mark per gem index and a cursor that
 * follows the cart. Marks are kept in a dictionary keyed by index, so an index never has more than
 * one. MinerGame adds and removes marks and calls ComputeUpDpwnMark after all marks of a round
 * exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class MapLine : MonoBehaviour
    {
        private Dictionary<int, MapLineMark> m_DCross = new Dictionary<int, MapLineMark>();
        [Inject] private IInstantiator instantiator;
        [SerializeField] private TextMesh m_TextMin;
        [SerializeField] private TextMesh m_TextMax;
        [SerializeField] private GameObject m_RootMark;
        [SerializeField] private MapLineMark m_MarkPrefab;
        [SerializeField] private MinerLine m_Line;
        [SerializeField] private Miner m_Miner;
        [SerializeField] private GameObject m_MinerCross;

        /// <summary>
        /// Maps an index onto a 15-unit strip centred on zero: x = (_pos - BornMin) / range * 15 -
        /// 7.5. With bounds 0 and 10, index 0 gives -7.5, index 5 gives 0 and index 10 gives 7.5.
        /// The bounds must differ because the range is a divisor.
        /// </summary>
        public Vector3 ComputePos(float _pos)
        {
            float width = 15f;
            float dist = Mathf.Abs(m_Line.BornMax - m_Line.BornMin);

            return new Vector3(_pos / dist * width - width * 0.5f + -1f * m_Line.BornMin / dist * width, 0, 0);
        }

        private void Update()
        {
            // The cart is rounded to its nearest index, so the cursor jumps from mark to mark
            // instead of sliding; z -1 draws it in front.
            int idx = m_Line.GetIdx(m_Miner.transform.localPosition);
            m_MinerCross.transform.localPosition = ComputePos(idx) + new Vector3(0, 0, -1);
        }

        public void AddMark(int _value)
        {
            if (m_DCross.ContainsKey(_value))
                return;

            MapLineMark mark = instantiator.InstantiatePrefabForComponent<MapLineMark>(m_MarkPrefab);
            mark.SetValue(_value);
            mark.transform.SetParent(m_RootMark.transform);

            mark.transform.localPosition = ComputePos(_value);

            m_DCross.Add(_value, mark);
        }

        public void RemoveMark(int _val)
        {
            if (m_DCross.ContainsKey(_val))
                Destroy(m_DCross[_val].gameObject);
            m_DCross.Remove(_val);
        }

        public void Clear()
        {
            m_RootMark.ClearAllChild();
            m_DCross.Clear();
        }

        public void ComputeUpDpwnMark()
        {
            // Labels alternate up, down, up by sorted value so neighbouring marks don't collide:
            // keys 7, 2, 4 sort to 2 up, 4 down, 7 up.
            List<int> lKeys = m_DCross.Keys.ToList();
            lKeys.Sort();
            for (int i = 0; i < lKeys.Count; i++)
            {
                m_DCross[lKeys[i]].Compute(i % 2 == 0);
            }
        }

        public void SetBorn(float _min, float _max)
        {
            m_TextMin.text = _min.ToString();
            m_TextMax.text = _max.ToString();
        }
    }
}

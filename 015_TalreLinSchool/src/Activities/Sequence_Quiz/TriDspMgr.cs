/*
 * Shows the values to be placed in sort mode as a shuffled row of TriDsp tokens. CreateList
 * rebuilds the row from a list of values. Refresh dims each token whose value is already in the
 * given results to half alpha, so the learner sees what is left.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class TriDspMgr : MonoBehaviour
    {
        [Inject]
        IInstantiator instantiator = null;
        [SerializeField]
        RendererAnchor m_RootTriDsp = null;
        [SerializeField]
        TriDsp m_TriDspPrefab = null;

        List<TriDsp> m_LTrisDsp = new List<TriDsp>();

        public void CreateList(List<int> _lVal)
        {
            // CreateList_LL appends to the token list, so clearing first keeps old tokens out of
            // it.
            Clear();
            CreateList_LL(_lVal);

            m_RootTriDsp.Compute();
        }

        public void Clear()
        {
            m_RootTriDsp.gameObject.ClearAllChild();
            m_LTrisDsp.Clear();
        }

        private void CreateList_LL(List<int> _lVal)
        {
            // Max starts at 0, so the digit count comes from the largest non-negative value, and
            // every token is sized alike.
            int Max = 0;
            for (int i = 0; i < _lVal.Count; i++)
            {
                var ptr = instantiator.InstantiatePrefabForComponent<TriDsp>(m_TriDspPrefab);
                ptr.SetValue(_lVal[i]);
                m_LTrisDsp.Add(ptr);
                Max = Max > _lVal[i] ? Max : _lVal[i];
            }
            int NbDigit = DigitUtil.GetDigitCount(Max);

            for (int i = 0; i < 3; i++)
            {
                m_LTrisDsp = AppUtils.RandomList(m_LTrisDsp);
            }

            for (int i = 0; i < m_LTrisDsp.Count; i++)
            {
                m_LTrisDsp[i].transform.SetParent(m_RootTriDsp.transform);
                // Tokens are 2.5 units apart, so the fourth one sits at x = 7.5.
                m_LTrisDsp[i].transform.localPosition = new Vector3(i * 2.5f, 0, 0);
                m_LTrisDsp[i].transform.localScale = Vector3.one;
                m_LTrisDsp[i].ChangeSizeForBigDigit(NbDigit);
            }
        }

        public void Refresh(List<int> _lVal)
        {
            for (int i = 0; i < m_LTrisDsp.Count; i++)
            {
                // Tokens are matched by value, so when two tokens share a value, both dim as soon
                // as that value appears once.
                if (_lVal.Contains(m_LTrisDsp[i].IntValue))
                {
                    m_LTrisDsp[i].SetAlpha(0.5f);
                }
                else
                {
                    m_LTrisDsp[i].SetAlpha(1);
                }
            }
        }
    }
}

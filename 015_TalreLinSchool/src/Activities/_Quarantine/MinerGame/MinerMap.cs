/*
 * Pop-up treasure map that scales open and closed and shows one cross per gem index at a random
 * spot. Open, Close and Toggle each replace the animation that is running. MinerGame keeps
 * AddCross and RemoveCross in step with the gems.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class MinerMap : MonoBehaviour
    {
        private ActionMgr m_ActMgr = new ActionMgr();

        [SerializeField] private GameObject m_Root;
        [SerializeField] private GameObject m_RootCross;
        [SerializeField] private CrossMark m_CrossMarkPrefab;
        [Inject] private IInstantiator instantiator;

        private bool m_IsOpen;
        private List<CrossMark> m_LCross = new List<CrossMark>();

        public bool IsOpen
        {
            get { return m_IsOpen; }
        }

        private void Start()
        {
            m_ActMgr.Start();
        }

        private void Update()
        {
            m_ActMgr.Update();
        }

        public void Toggle()
        {
            // Clearing first lets a new toggle interrupt the previous animation instead of waiting
            // for it to finish.
            m_ActMgr.Clear();
            m_ActMgr.Add(Open_LL(!m_IsOpen));
        }

        public void Open()
        {
            m_ActMgr.Clear();
            m_ActMgr.Add(Open_LL(true));
        }

        public void Close()
        {
            m_ActMgr.Clear();
            m_ActMgr.Add(Open_LL(false));
        }

        private ActionBase Open_LL(bool _value)
        {
            // IsOpen changes at once, before the animation plays. The tween starts from the
            // current scale, so a close that is interrupted reopens from where it stopped, for
            // example from scale 0.4 up to 1 over 0.35 s.
            m_IsOpen = _value;
            float begin = m_Root.transform.localScale.x;
            float end = m_IsOpen ? 1f : 0f;

            ActionSerie aSq = new ActionSerie();

            ActionInterpolate ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadOut, begin, end, .35f);
            ActInt.m_UpdateValue += () => { m_Root.transform.localScale = Vector3.one * ActInt.GetValue(); };

            aSq.AddAction(ActInt);

            return aSq;
        }

        public void AddCross(int _idx)
        {
            CrossMark cross = instantiator.InstantiatePrefabForComponent<CrossMark>(m_CrossMarkPrefab);
            cross.SetValue(_idx);

            cross.transform.SetParent(m_RootCross.transform);
            // Crosses scatter over x -10 to 10 and y -5 to 5; z -1 draws them in front of the map.
            cross.transform.localPosition = new Vector3(Random.Range(-10f, 10f), Random.Range(-5f, 5f), -1);
            cross.transform.localScale = Vector3.one;
            m_LCross.Add(cross);
        }

        public void ClearAll()
        {
            m_RootCross.ClearAllChild();
            m_LCross.Clear();
        }

        public void RemoveCross(int _idx)
        {
            // Only the first cross carrying _idx is removed; an index with no cross leaves the
            // list unchanged.
            for (int i = 0; i < m_LCross.Count; i++)
            {
                if (m_LCross[i].Value == _idx)
                {
                    Destroy(m_LCross[i].gameObject);
                    m_LCross.RemoveAt(i);
                    return;
                }
            }
        }
    }
}

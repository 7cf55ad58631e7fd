/*
 * Queues the signed steps the cart collects and plays them as a chain of moves. Each filled pipe
 * adds a stacked SequenceValue. In auto mode every new value rebuilds and restarts the sequence
 * from all pending values; otherwise the start button is shown. While playing, each step removes
 * its entry, moves the cart and reports the stop, and the sequence end callback fires after the
 * last step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class MinerSequencer : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;
        [SerializeField] private Miner m_Miner;
        [SerializeField] private MinerLine m_Line;
        [SerializeField] private SequenceValue m_SqValuePrefab;
        [SerializeField] private GameObject m_RootSqV;
        [SerializeField] private GameObject m_BTStart;

        private List<SequenceValue> m_LSqV = new List<SequenceValue>();
        private ActionMgr m_ActMgr = new ActionMgr();
        private bool m_Auto = true;
        /// <summary>
        /// Index the last started move ends on; null before any move and after Clear.
        /// </summary>
        private int? m_MoveEndIdx;

        public Action<Vector3> m_OnMinerStop;
        public Action m_OnSequenceEnd;
        public Action m_OnClear;

        private void Start()
        {
            m_ActMgr.Start();

            m_Miner.m_OnFill += AddValue;
            // Parenting to the cart makes the stack of pending values travel with it.
            transform.SetParent(m_Miner.transform);
            transform.localPosition = Vector3.zero;
        }

        private void Update()
        {
            m_ActMgr.Update();
        }

        public void ToggleAuto()
        {
            SetAuto(!m_Auto);
        }

        public void SetAuto(bool _mode)
        {
            m_Auto = _mode;
            m_BTStart.SetActive(!m_Auto);
        }

        public void AddValue(int _v)
        {
            SequenceValue sqV = instantiator.InstantiatePrefabForComponent<SequenceValue>(m_SqValuePrefab);
            sqV.SetValue(_v);
            sqV.transform.SetParent(m_RootSqV.transform);
            m_LSqV.Add(sqV);
            RefreshPos();

            // The restart rebuilds from the entries still pending; an entry is removed only when
            // its step starts, so a step that is already playing isn't queued again.
            if (m_Auto)
                StartSequence();
        }

        private void RefreshPos()
        {
            for (int i = 0; i < m_LSqV.Count; i++)
            {
                // Entries stack upward 1.5 units apart, so the third one sits at y 3.0.
                m_LSqV[i].transform.localPosition = new Vector3(0, i * 1.5f, 0);
            }
        }

        public void Clear()
        {
            m_RootSqV.ClearAllChild();
            m_LSqV.Clear();
            m_ActMgr.Clear();
            m_MoveEndIdx = null;

            // Stopping the actions can leave the cart mid-move, so it is snapped to its nearest
            // index.
            int idx = m_Line.GetIdx(m_Miner.transform.localPosition);
            m_Miner.transform.localPosition = m_Line.GetPos(idx);

            if (m_OnClear != null)
                m_OnClear();
        }

        public ActionBase CreateSequence_LL()
        {
            ActionSerie aSq = new ActionSerie();

            // Each step starts where the previous one ends: from 2, values +3 then -5 give 5 then
            // 0. A restart during a move counts from the index that move ends on.
            int currentIdx = m_MoveEndIdx ?? m_Line.GetIdx(m_Miner.transform.localPosition);
            for (int i = 0; i < m_LSqV.Count; i++)
            {
                // SqV, Val and EndIdx are declared inside the loop, so each delegate keeps the
                // values of its own step.
                SequenceValue SqV = m_LSqV[i];
                int Val = SqV.Value;
                int EndIdx = currentIdx + Val;

                ActionDelegate aDel = new ActionDelegate();
                aDel.StartActionEvent += () =>
                {
                    m_LSqV.Remove(SqV);
                    m_MoveEndIdx = EndIdx;
                    Destroy(SqV.gameObject);
                    RefreshPos();
                    // A negative step turns the lever on; a zero or positive step turns it off.
                    m_Miner.Levier.SetIsOn(Val < 0);
                    m_Miner.SetCompteurValue(EndIdx);
                };

                aSq.AddAction(new ActionWait(.25f));
                aSq.AddAction(aDel);
                // The first move leaves from where the cart stands, which is off its index after a
                // restart during a move.
                aSq.AddAction(new ActionInsertActionArg<Vector3, Vector3>(m_Miner.Move_LL,
                    i == 0 ? m_Miner.transform.localPosition : m_Line.GetPos(currentIdx), m_Line.GetPos(EndIdx)));

                currentIdx = EndIdx;

                // Listeners are checked at build time, so a handler subscribed after the sequence
                // is built isn't called by it.
                if (m_OnMinerStop != null)
                    aSq.AddAction(new Action(() => { m_OnMinerStop(m_Line.GetPos(EndIdx)); }));
            }

            // The delegate added here is the instance held at build time; later subscriptions
            // don't change it.
            if (m_OnSequenceEnd != null)
                aSq.AddAction(m_OnSequenceEnd);

            return aSq;
        }

        public void StartSequence()
        {
            m_ActMgr.Clear();
            m_ActMgr.Add(CreateSequence_LL());
        }
    }
}

/*
 * Sets up and runs one round of the miner activity. It builds the line from m_From to m_To, puts
 * the cart at m_CurrentIdx and scatters gems, showing each as a cross on MinerMap and a mark on
 * MapLine. MinerSequencer drives the round: each stop collects a gem at the cart's rounded index,
 * and the end of a sequence clears everything and scatters a new set.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class MinerGame : MonoBehaviour
    {
        public int m_From;
        public int m_To = 10;
        public int m_CurrentIdx = -3;

        public int m_NbrDiam = 1;
        [Inject] private IInstantiator instantiator;
        [SerializeField] private MinerLine m_Line;
        [SerializeField] private Miner m_Miner;
        [SerializeField] private MinerSequencer m_MinerSq;
        [SerializeField] private GameObject m_GemPrefab;
        [SerializeField] private GemBourse m_Bourse;
        [SerializeField] private MinerMap m_Map;
        [SerializeField] private MapLine m_MapL;

        private Dictionary<int, GameObject> m_DGems = new Dictionary<int, GameObject>();

        /// <summary>
        /// The line, its bounds and its offset are set before the cart is placed, because
        /// SetMinerIdx and PopGem read positions and bounds from m_Line.
        /// </summary>
        private void Start()
        {
            m_Line.Init(m_From, m_To);
            m_MapL.SetBorn(m_From, m_To);
            m_Line.SetLinePosition(m_From);
            m_Miner.transform.SetParent(m_Line.RootMiner.transform);
            m_Miner.transform.localPosition = Vector3.zero;
            m_MinerSq.m_OnMinerStop += CheckGems;
            m_MinerSq.m_OnSequenceEnd += RePop;

            SetMinerIdx(m_CurrentIdx);
            RePop();
        }

        private void SetMinerIdx(int _idx)
        {
            m_Miner.transform.localPosition = m_Line.GetPos(_idx);
            m_Miner.SetCompteurValue(_idx);
        }

        public void PopGem(int _nbr = 1)
        {
            // Candidates are line indices that hold no gem and aren't the cart's start index;
            // AddNewGem_LL also skips any index that already has a gem.
            List<int> lPotentialPos = AppUtils.CreateIntList(m_Line.BornMin, m_Line.BornMax);
            foreach (int pos in m_DGems.Keys)
            {
                lPotentialPos.Remove(pos);
            }

            lPotentialPos.Remove(m_CurrentIdx);

            for (int i = 0; i < _nbr; i++)
            {
                AddNewGem_LL(AppUtils.GetElt(lPotentialPos, true));
            }
        }

        private void AddNewGem_LL(int _idx)
        {
            if (m_DGems.ContainsKey(_idx))
                return;

            GameObject newGem = instantiator.InstantiatePrefab(m_GemPrefab);
            newGem.transform.SetParent(m_Line.RootGems.transform);

            newGem.transform.localPosition = m_Line.GetPos(_idx) + new Vector3(0, 0, -1);

            m_Map.AddCross(_idx);
            m_MapL.AddMark(_idx);

            m_DGems.Add(_idx, newGem);
        }

        private void RePop()
        {
            ClearGems();
            m_Map.ClearAll();
            m_MapL.Clear();
            PopGem(m_NbrDiam);
            // Up and down placement depends on the sorted set of marks, so it runs only after
            // every gem of the round has been added.
            m_MapL.ComputeUpDpwnMark();
        }

        private void ClearGems()
        {
            m_Line.RootGems.ClearAllChild();
            m_DGems.Clear();
        }

        private void CheckGems(Vector3 _pos)
        {
            // The stop position is rounded to the nearest index; if no gem is there, nothing
            // changes.
            int idx = m_Line.GetIdx(_pos);
            if (m_DGems.ContainsKey(idx))
            {
                m_Bourse.AddGO(m_DGems[idx]);
                m_DGems.Remove(idx);
                m_Map.RemoveCross(idx);
                m_MapL.RemoveMark(idx);
            }
        }
    }
}

/*
 * Sets up a grouping sandbox from GroupSandboxConfig. ComputeConfig turns the '|'-separated LRep
 * into a list of pipe names for the left multi-pipe, and instantiates extra pipe prefabs for names
 * outside the built-in set. It then makes every pipe create items of value 1 and report each
 * ejected object. ObjCreated writes the configured group size onto each ejected object's
 * ValuablesAggregate.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Group_Sandbox
{
    public class ScGroup_Sandbox : ActivitySandboxController<GroupSandboxConfig>
    {
        [Inject] private PipeVlbBk m_PipeBk;
        [Inject] private ValueableBk m_VlbBk;
        
        [SerializeField] private MultiPipeBase m_LeftPipe;

        /// <summary>
        /// Names in this set become "Pipe_" + name, and nothing is instantiated for them.
        /// </summary>
        private readonly string[] pipeRepresentations =
            new string[] {"Pommes", "Voitures", "CowBoys", "Arbres", "Papillons", "Animaux"};
        /// <summary>
        /// Stays -1 until ComputeConfig copies config.GroupSize into it.
        /// </summary>
        private int m_GroupSize = -1;
        
        private const string pipePrefix = "Pipe_";

        public override void ComputeConfig(GroupSandboxConfig config)
        {
            base.ComputeConfig(config);
            List<string> replist = new List<string>();

            if (!string.IsNullOrEmpty(config.LRep))
            {
                replist = AppUtils.SplitText(config.LRep, new[] { '|' });
            }
            List<string> listToUse = new List<string>(); 
            for (int i = 0; i < replist.Count; i++)
            {
                var repName = replist[i];
                if (pipeRepresentations.Contains(repName))
                {
                    listToUse.Add(pipePrefix + repName);
                } else {
                    // Other names, including the default RealCoins, come here. The pipe prefab is
                    // taken from the bank, with CoinsSimple mapped to the CoinsGeneric prefab, and
                    // Pipe_CoinsGeneric is added to the list. For example, LRep
                    // "Arbres|CoinsSimple" gives [Pipe_Arbres, Pipe_CoinsGeneric] plus one
                    // instantiated pipe whose output is CoinsSimpleDragable.
                    var pipeVlb = repName == "CoinsSimple" ? m_PipeBk.GetElement("CoinsGeneric") : m_PipeBk.GetElement(repName);
                    
                    // Coins generic is the default Value, inconsequential on import.
                    listToUse.Add("Pipe_CoinsGeneric");
                    if (pipeVlb.GetComponent<PipeVlb>() != null)
                    {
                        var pipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(pipeVlb);
                        
                        if(repName == "CoinsGeneric")
                            pipe.m_OutPutPrefab = m_VlbBk.GetElement("CoinsDragable");
                        
                        if(repName == "CoinsSimple")
                            pipe.m_OutPutPrefab = m_VlbBk.GetElement("CoinsSimpleDragable");
                        
                        m_LeftPipe.AddPipe(pipe);
                    }
                }
            }

            // With an empty LRep nothing is added and Init and ConfigureMPipe are skipped. The
            // settings below still apply to whatever is in PipeList.
            if (listToUse.Count > 0)
            {
                m_LeftPipe.Init();
                MultiPipeBase.ConfigureMPipe(m_LeftPipe, listToUse);
            }

            m_GroupSize = config.GroupSize;
            
            m_LeftPipe.SetUseContainer(false);
            m_LeftPipe.SetAllowExplode(true);
            foreach (var pipeVlb in m_LeftPipe.PipeList)
            {
                pipeVlb.ForceMultipleCreation = true;
                pipeVlb.SetForceValue(1);
                // ObjCreated reads m_GroupSize at eject time, not when the listener is added.
                pipeVlb.m_EvtEject.AddListener(ObjCreated);
            }
        }

        public void ObjCreated(GameObject _go)
        {
            var vlbAgg = _go.GetComponentRecu<ValuablesAggregate>();
            vlbAgg.m_ValueGroupSize = m_GroupSize;
        }
    }

    public class GroupSandboxConfig : ActivitySandboxConfig
    {
        public string LRep { get; set; }

        public int GroupSize { get; set; }

        public GroupSandboxConfig()
        {
            Eraser = true;
            GroupSize = 10;
            LRep = "RealCoins";
        }
    }
}

/*
 * Sets up the multiplication-box sandbox from its config. It chooses which pipe side is shown,
 * configures the machine, and fills both pipe holders with pipe instances, one for each resource
 * name and value step. Each pipe calls back into this controller twice:
 * AuthorizeObjectCreationInPipe before it emits, which caps the machine total at MaxConcurrent,
 * and ObjCreatedWithPipe after it emits, which attaches a movement component bound to the machine.
 * ComputeConfig must run before any pipe emits, because the authorization check reads the stored
 * config.
 */
using TalreLin.School.Core.Tools.Pipes;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UnityEngine.Events;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class ScMultbox_Sandbox : ActivitySandboxController<MultboxSandboxConfig>
    {
        [Inject]
        private IInstantiator instantiator;

        [Inject]
        private PipeVlbBk m_PipeBk;
        [Inject]
        private ValueableBk m_VlbBk;

        [SerializeField]
        private MultBoxMachine m_Machine;
        [SerializeField]
        private MultiPipeBase m_LeftPipe;
        [SerializeField]
        private MultiPipeBase m_RightPipe;

        private MultboxSandboxConfig m_config;

        public override void ComputeConfig(MultboxSandboxConfig config)
        {
            base.ComputeConfig(config);

            m_config = config;
            // Only one pipe holder is active: the left one when PipeLeft is true, otherwise the
            // right one.
            m_LeftPipe.transform.parent.gameObject.SetActive(config.PipeLeft);
            m_RightPipe.transform.parent.gameObject.SetActive(!config.PipeLeft);

            m_Machine.SetStartedWithMultiplication(config.PipeLeft);
            m_Machine.SetMultiplier(config.StartMultiplier);
            // The "by" form of the equation is shown only when PipeLeft and ShowEquationBy are
            // both true.
            m_Machine.SetEquationStyle(config.EquationStyle, config.PipeLeft && config.ShowEquationBy);
            m_Machine.LockMultiplier(config.LockMultiplier);

            List<string> lres = new List<string>();
            // A null or empty LRep leaves the list empty, so no pipes are created.
            if (!string.IsNullOrEmpty(config.LRep))
            {
                lres = AppUtils.SplitText(config.LRep, new char[] { '|' });
            }

            List<MultiPipeBase> lmp = new List<MultiPipeBase>();
            // Pipes are added to both holders, including the one that was just deactivated.
            lmp.Add(m_RightPipe);
            lmp.Add(m_LeftPipe);

            List<int> valStep = new List<int>();
            valStep.Add(1); // always add 1
            // Extra denominations are offered only when PipeLeft is false, and each is kept if it
            // fits under both MaxPipe and MaxConcurrent. With MaxPipe 500 and MaxConcurrent 10 the
            // steps are 1, 5 and 10; with PipeLeft true the only step is 1.
            if (!config.PipeLeft)
            {  
                int[] val = { 5, 10, 50, 100, 500, 1000 };
                for (int i = 0; i < val.Length; i++)
                {
                    if(val[i] <= config.MaxPipe && val[i] <= config.MaxConcurrent)
                    {
                        valStep.Add(val[i]);
                    }
                   
                }
            }

            for (int i2 = 0; i2 < lmp.Count; i2++)
            {
                for (int i1 = 0; i1 < lres.Count; i1++)
                {
                    string repS = lres[i1];
                    // CoinsSimple has no pipe prefab of its own here: it reuses the CoinsGeneric
                    // pipe and is given a different output prefab below.
                    PipeVlb curPipeV = repS == "CoinsSimple" ? m_PipeBk.GetElement("CoinsGeneric") : m_PipeBk.GetElement(repS);
                    PipeVlb curPipe = curPipeV.GetComponent<PipeVlb>();

                    // A resource whose prefab lacks a PipeVlb component is skipped.
                    if (curPipe == null)
                        continue;

                    // One pipe is created for each value step, so two holders, two resource names
                    // and steps 1, 5 and 10 give 12 pipes.
                    for (int i = 0; i < valStep.Count; i++)
                    {
                        PipeVlb pipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(curPipeV);
                        if (repS == "CoinsGeneric")
                        {
                            pipe.m_OutPutPrefab = m_VlbBk.GetElement("CoinsDragable");
                        }
                        if (repS == "CoinsSimple")
                        {
                            pipe.m_OutPutPrefab = m_VlbBk.GetElement("CoinsSimpleDragable");
                        }
                        pipe.ForceMultipleCreation = true;
                        pipe.m_EvtEjectWithPipe.AddListener(ObjCreatedWithPipe);
                        pipe.EventAuthorizationPipe += AuthorizeObjectCreationInPipe;
                        // Each pipe emits a fixed value, and its maximum is the same MaxConcurrent
                        // cap used by the authorization check.
                        pipe.SetForceValue(valStep[i]);
                        pipe.MaxValue = config.MaxConcurrent;
                        
                        lmp[i2].AddPipe(pipe);
                    }
                }
            }
        }

        public bool AuthorizeObjectCreationInPipe(float pipeValue)
        {
            // The machine total plus the pipe value must stay within MaxConcurrent: a total of 8
            // plus a 5-pipe gives 13, which exceeds 10 and blocks the creation. The multiplication
            // total is checked when PipeLeft is set, and the division total otherwise.
            if (m_config.PipeLeft)
            { 
                return m_Machine.GetTotalValueMult() + pipeValue <= m_config.MaxConcurrent;
            }
            else
            {
                return m_Machine.GetTotalValueDiv() + pipeValue <= m_config.MaxConcurrent;
            }
        }

        public void ObjCreatedWithPipe(GameObject _go, PipeBase _emitingPipe)
        {
            // The emitted object gains a movement component through the injector and remembers its
            // pipe, which is null if the pipe is not a PipeVlb. It is then handed to the machine.
            MultBoxMovement movement = instantiator.InstantiateComponent<MultBoxMovement>(_go);
            movement.m_EmitingPipe = (_emitingPipe as PipeVlb);
            movement.OnCreation(m_Machine);
        }

        public void AddOneToMultiplier(bool m_IsUpButton)
        {
            // Objects that the machine adds when the multiplier changes are registered with the
            // pipe that emitted them.
            List<MultBoxMovement> addedMB = m_Machine.AddOneToMultiplier(m_IsUpButton);
            foreach (var mbm in addedMB)
            {
                mbm.m_EmitingPipe.RegisterVlb(mbm.m_Vlb);
            }
        }
    }

    public class MultboxSandboxConfig : ActivitySandboxConfig
    {
        public MultboxSandboxConfig()
        {
            PipeLeft = true;
            StartMultiplier = 3;
            LockMultiplier = false;
            MaxPipe = 500;
            MaxConcurrent = 10;
            LRep = "RealCoins";
            EquationStyle = "Multiplication";
            ShowEquationBy = false;
            ControlTool = false; //display or not external draggable tools
            ControlInputMode = false; //we may author which input mode to support
        }
        public bool PipeLeft { get; set; }
        /// <summary>
        /// Pipe names joined by '|', split apart in ComputeConfig.
        /// </summary>
        public string LRep { get; set; } // List of repere of Pipe
        public int StartMultiplier { get; set; }
        public bool LockMultiplier { get; set; }
        /// <summary>
        /// Upper bound for the extra denominations offered on the right side.
        /// </summary>
        public int MaxPipe { get; set; }
        /// <summary>
        /// Cap on the machine total, checked before each emission, and also the MaxValue given to
        /// every pipe.
        /// </summary>
        public int MaxConcurrent { get; set; }
        public string EquationStyle { get; set; }
        public bool ShowEquationBy { get; set; }
    }
}

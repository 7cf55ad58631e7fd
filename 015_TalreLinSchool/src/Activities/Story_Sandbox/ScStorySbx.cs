/*
 * A story sandbox built from a multi-pipe. ComputeConfig creates one "Std" pipe for each entry of
 * the '|'-separated LRep list and gives each pipe the valuable prefab with that name as its
 * output. It then enables exploding and applies the configured maximum total and maximum-at-once
 * values to the whole multi-pipe.
 */
using TalreLin.NumericalInput;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.Story_Sandbox
{
    public class ScStorySbx : ActivitySandboxController<StorySandboxConfig>
    {
        [Inject]
        private PipeVlbBk m_PipeBk;

        [Inject]
        private ValueableBk m_VlbBk;

        [SerializeField]
        private MultiPipeBase m_MultiPipe;

        public override void ComputeConfig(StorySandboxConfig config)
        {
            base.ComputeConfig(config);

            // USE MULTI PIPES
            var stdPipe = m_PipeBk.GetElement("Std");
            // Each piece returned by SplitText becomes one pipe, in order, so a list of two names
            // gives two pipes.
            var valuables = AppUtils.SplitText(config.LRep, '|');
            for (int i = 0; i < valuables.Count; i++)
            {
                string val = valuables[i];
                // Pipes are created through the injected instantiator so that their own [Inject]
                // fields are filled.
                var p = instantiator.InstantiatePrefabForComponent<PipeVlb>(stdPipe);
                var go = m_VlbBk.GetElement(val);
                p.m_OutPutPrefab = go;
                m_MultiPipe.AddPipe(p);
            }

            // Multiple Pipes parameters
            m_MultiPipe.SetAllowExplode(true);
            // Both limits are 100 unless the config sets them.
            m_MultiPipe.SetMaxValue(config.MaxValue);
            m_MultiPipe.SetMaxAtOnceValue(config.MaxAtOnce);
        }
    }

    public class StorySandboxConfig : ActivitySandboxConfig
    {
        public string LRep { get; set; }
        public int MaxValue { get; set; }
        public int MaxAtOnce { get; set; }
        public StorySandboxConfig()
        {
            // Eraser is inherited from ActivitySandboxConfig and is turned on by default for this
            // sandbox.
            Eraser = true;
            LRep = "";
            MaxValue = 100;
            MaxAtOnce = 100;
        }
    }
}

/*
 * Sets up the Osmose sandbox from its config. After the base setup, it caps how many digits the
 * numeric keypad accepts and gives the starting number a random value between the configured
 * bounds.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using TalreLin.School.Activities.Osmose_Sandbox.View;
using JetBrains.Annotations;
using UnityEngine;

namespace TalreLin.School.Activities.Osmose_Sandbox
{
    public class OsmoSandbox : ActivitySandboxController<OsmoseSandboxConfig>
    {

        [SerializeField]
        [UsedImplicitly]
        private NumericKeyPad numericKeyPad;

        [SerializeField]
        [UsedImplicitly]
        private OsmoNumber initial;

        public override void ComputeConfig(OsmoseSandboxConfig config)
        {
            base.ComputeConfig(config);

            numericKeyPad.Setting.maxCaracters = config.MaxKeyPadCaracterCount;
            // Random.Range on ints excludes its upper bound, so the +1 makes InitialValueMax
            // reachable; with the defaults 1 and 10 the value is 1 to 10.
            initial.SetValue(Random.Range(config.InitialValueMin, config.InitialValueMax+1), false);
        }
    }
}

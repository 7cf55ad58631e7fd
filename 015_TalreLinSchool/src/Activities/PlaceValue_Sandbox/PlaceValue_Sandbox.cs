/*
 * Holds the place value sandbox and its config. The config passes the highest power of ten to the
 * rail and turns the help control off.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.PlaceValue;
using JetBrains.Annotations;
using UnityEngine;

namespace TalreLin.School.Activities.PlaceValue_Sandbox
{
    public class PlaceValue_Sandbox : ActivitySandboxController<PlaceValueSandboxConfig>
    {
        [SerializeField]
        [UsedImplicitly]
        private PlaceValueRail placeValueRail;

        public override void ComputeConfig(PlaceValueSandboxConfig config)
        {
            // The rail gets TenPowerMax, which is 3 by default; this override does not call
            // base.ComputeConfig.
            this.placeValueRail.Initialize(config.TenPowerMax);
        }
    }

    public class PlaceValueSandboxConfig  : ActivitySandboxConfig
    {
        public int TenPowerMax { get; set; }

        public PlaceValueSandboxConfig()
        {
            this.TenPowerMax = 3;
            this.ControlHelp = false;
        }

    }
}

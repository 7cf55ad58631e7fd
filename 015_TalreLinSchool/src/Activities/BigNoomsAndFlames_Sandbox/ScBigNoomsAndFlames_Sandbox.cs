/*
 * Controls a sandbox activity typed on the MultBox sandbox config; ComputeConfig only runs the
 * base setup, so all configuration comes from the inherited controller.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Activities;
using TalreLin.School.Activities.MultBox_Sandbox;

using UnityEngine;
using UnityEngine.Events;


namespace TalreLin.School.Activities.BigNoomsAndFlames_Sandbox
{
    public class ScBigNoomsAndFlames_Sandbox : ActivitySandboxController<MultboxSandboxConfig>
    {
        public override void ComputeConfig(MultboxSandboxConfig config)
        {
            base.ComputeConfig(config);
        }
    }
}

/*
 * Sandbox controller for the stat activity, typed on StatSandboxConfig; its ComputeConfig override
 * adds nothing and only calls the base implementation.
 */
using TalreLin.Commands;
using TalreLin.School.Activities.StatSandbox.Test;
using TalreLin.School.Core;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
    // -------------------------------------------------------------
    public class StatSbx : ActivitySandboxController<StatSandboxConfig>
    {
        public override void ComputeConfig(StatSandboxConfig config)
        {
            base.ComputeConfig(config);
        }
    }
}

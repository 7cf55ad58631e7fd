/*
 * Sandbox setup for this activity; the config turns off ControlTool and ControlInputMode.
 */
using UnityEngine;
using Zenject;
using TalreLin.School.Core;
using TalreLin.School.Activities;
using TalreLin.School.Core.Activities;
using TalreLin.Commands;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.MultGrid_Sandbox.Script {
    public class MultGridNumberSandboxConfig : ActivitySandboxConfig {
        public MultGridNumberSandboxConfig() {
            ControlTool = false;
            ControlInputMode = false;
        }
    }

    public class ScMultSandbox : ActivitySandboxController<MultGridNumberSandboxConfig> {
        /// <summary>
        /// Adds nothing to the base config computation.
        /// </summary>
        public override void ComputeConfig(MultGridNumberSandboxConfig config) {
            base.ComputeConfig(config);
        }

    }
}

using UnityEngine;
using Zenject;
using TalreLin.School.Core;
using TalreLin.School.Core.SchoolProgress.SchoolSequence;
using TalreLin.School.Activities;
using TalreLin.School.Activities.Result;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.TapTapFeedback;
using TalreLin.School.Core.Activity;
using TalreLin.School.Core.Common;
using TalreLin.School.Core.Assets.Backgrounds.Global04;
using TalreLin.Commands;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities.Storytelling;
using TalreLin.School.Core.Activities.Storytelling.NPC;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Activities.Common;
using TalreLin.School.Acquisition.MathExpressions;

namespace TalreLin.School.Activities.MultGrid_Sandbox.Script {
    /// <summary>
    /// Sandbox with the tool and input mode controls turned off.
    /// </summary>
    public class MultGridNumberSandboxConfig : ActivitySandboxConfig {
        public MultGridNumberSandboxConfig() {
            ControlTool = false;
            ControlInputMode = false;
        }
    }

    public class ScMultSandbox : ActivitySandboxController<MultGridNumberSandboxConfig> {
        public override void ComputeConfig(MultGridNumberSandboxConfig config) {
            base.ComputeConfig(config);
        }

    }
}

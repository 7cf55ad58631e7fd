using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Activities.Tools;
using TalreLin.School.Core.Activities.Unit;
using TalreLin.School.Core.Ads;
using TalreLin.School.Core.Commands;
using TalreLin.School.Diagnostics;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
    // -------------------------------------------------------------
    public class StatSandboxConfig : ActivitySandboxConfig
    {
        // -------------------------------------------------------------
        public StatSandboxConfig()
        {
            // Both flags are cleared in the constructor, so every new config for this sandbox
            // starts with them off.
            ControlTool = false;
            ControlInputMode = false;
        }
    }
}

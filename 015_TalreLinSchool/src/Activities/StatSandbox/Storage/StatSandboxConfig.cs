/*
 * Sandbox configuration for the stat activity; its constructor turns off the ControlTool and
 * ControlInputMode options inherited from ActivitySandboxConfig.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Diagnostics;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
    // -------------------------------------------------------------
    public class StatSandboxConfig : ActivitySandboxConfig
    {
        // -------------------------------------------------------------
        public StatSandboxConfig()
        {
            ControlTool = false;
            ControlInputMode = false;
        }
    }
}

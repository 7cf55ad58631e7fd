/*
 * Carries the level sent to the AlgoDance page and turns the help and tool controls off by
 * default.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.AlgoDance_Sandbox
{
    public class AlgoDanceSandboxConfig :
        ActivitySandboxConfig
    {
        public int Level { get; set; }

        public AlgoDanceSandboxConfig()
        {
            // Disable tools by default
            ControlHelp = false;
            ControlTool = false;
        }
    }
}

/*
 * Carries the page indices that AlgoBotSandbox reads, with the help and tool controls off by
 * default.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.AlgoBot_Sandbox
{
    public class AlgoBotSandboxConfig :
        ActivitySandboxConfig
    {
        public int CurrentPageIndex { get; set; }
        public int MaxPageIndex { get; set; }

        public AlgoBotSandboxConfig()
        {
            // Disable tools by default
            ControlHelp = false;
            ControlTool = false;
        }
    }
}

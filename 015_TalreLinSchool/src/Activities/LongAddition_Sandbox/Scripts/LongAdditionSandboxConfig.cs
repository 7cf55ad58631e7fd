/*
 * Long addition sandbox settings, with ControlTool and ControlInputMode turned off by default.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts
{
    public class LongAdditionSandboxConfig : ActivitySandboxConfig
    {
        public LongAdditionSandboxConfig() {
            ControlTool = false;
            ControlInputMode = false;
        }
    }
}

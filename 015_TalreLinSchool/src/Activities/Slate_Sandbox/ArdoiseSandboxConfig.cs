/*
 * Sandbox config whose constructor runs the base constructor first, then sets ControlTool and
 * ControlInputMode to false.
 */
using TalreLin.School.Core.Activities;
using System.Dynamic;
using System.Linq.Expressions;

namespace TalreLin.School.Activities.Slate_Sandbox
{
    public class ArdoiseSandboxConfig : ActivitySandboxConfig
    {
        public ArdoiseSandboxConfig() : base()
        {
            ControlTool = false;
            ControlInputMode = false;
        }


    }
}

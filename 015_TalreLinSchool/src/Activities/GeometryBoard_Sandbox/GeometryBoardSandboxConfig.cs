/*
 * Sandbox configuration that turns off the tool, help and input-mode controls for the geometry
 * board activity.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox
{
    public class GeometryBoardSandboxConfig : ActivitySandboxConfig
    {
        public GeometryBoardSandboxConfig()
        {
            ControlTool = false;
            ControlHelp = false;
            ControlInputMode = false;
        }
    }
}

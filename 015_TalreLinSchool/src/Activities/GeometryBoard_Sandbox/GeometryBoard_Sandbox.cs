using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.GeometryBoard_Sandbox
{
    /// <summary>
    /// Sandbox controller for the geometry board activity, using its configuration.
    /// </summary>
    public class GeometryBoard_Sandbox : ActivitySandboxController<GeometryBoardSandboxConfig>
    {    }
}

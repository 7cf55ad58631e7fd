/*
 * Sandbox configuration that turns off the tool and input-mode controls; help is left at its
 * default.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    public class GeometryTransformationSandboxConfig : ActivitySandboxConfig
	{
		public GeometryTransformationSandboxConfig()
		{
			ControlTool = false;
			ControlInputMode = false;
		}
	}
}

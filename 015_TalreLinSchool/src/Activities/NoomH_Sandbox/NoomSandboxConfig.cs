/*
 * Sandbox settings with the eraser and the grid both on by default.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NoomH_Sandbox
{
	public class NoomSandboxConfig : ActivitySandboxConfig
	{
		public bool Grid { get; set; }

		public NoomSandboxConfig()
		{
			Eraser = true;

			Grid = true;
		}
	}
}

/*
 * Settings for the multi-box sandbox: which pipes appear, the pipe maximum, the number of boxes,
 * and smart-mode and counter visibility.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Square100_2_Sandbox
{
    public class Square200SandboxConfig : ActivitySandboxConfig
    {
		public bool Pipe { get; set; }
		public bool Pipe1 { get; set; }
		public bool Pipe10 { get; set; }
		public int MaxValue { get; set; }
		public int NbCentaurette { get; set; }

		public bool StartSmart { get; set; }
		public bool HideSmartSwitch { get; set; }
		public bool HideCounter { get; set; }
		public Square200SandboxConfig()
		{
			Eraser = true;
			Pipe = true;
			Pipe1 = true;
			Pipe10 = true;
			// Defaults to one box, and MaxValue keeps the int default of 0.
			NbCentaurette = 1;
			StartSmart = true;

			HideSmartSwitch = false;
			HideCounter = false;
		}
	}
}

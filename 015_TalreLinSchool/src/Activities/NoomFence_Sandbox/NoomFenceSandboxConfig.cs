/*
 * Holds fence sandbox settings. The constructor turns on eraser, laser, expression and
 * representation switching, picks "Nooms" and turns off control help. Base keeps the int default
 * of 0.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NoomFence_Sandbox
{
	public class NoomFenceSandboxConfig : ActivitySandboxConfig
	{
		public bool LaserAvailable { get; set; }
		public bool ExpressionVisible { get; set; }
		public bool RepresentationSwitching { get; set; }
		public string DefaultRepresentation { get; set; }
		public int Base { get; set; }

		public NoomFenceSandboxConfig() : base()
		{
			Eraser = true;
			LaserAvailable = true;
			ExpressionVisible = true;
			RepresentationSwitching = true;
			DefaultRepresentation = "Nooms";
			ControlHelp = false;
		}
	}
}

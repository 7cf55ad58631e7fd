/*
 * Sandbox settings: Layout names the layout object to pick, and LRep lists pipes separated by '|';
 * Eraser defaults to true.
 */
namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class NumberBond2SandboxConfig : Core.Activities.ActivitySandboxConfig
	{
		public string Layout
		{
			get; set;
		}

		public string LRep { get; set; }

		public NumberBond2SandboxConfig() : base()
		{
			Eraser = true;
			Layout = "UP";
		    LRep = "";
		}
	}
}

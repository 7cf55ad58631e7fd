/*
 * Sandbox options read by ModelisationSbx2.ComputeConfig, with defaults of a vertical pipe only,
 * equations on, and the drawing tool off.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
    public class NoomModel2SandboxConfig : ActivitySandboxConfig
	{
		public int MaxValue			{ get; set; }
		public float CamSize 		{ get; set; }
		public bool Vertical		{ get; set; }
		public bool Horizontal		{ get; set; }
		public bool Equation		{ get; set; }
		public int ModelPipeV		{ get; set; }
		public int ModelPipeH		{ get; set; }
		public int ModelPipeGhost	{ get; set; }
		public bool Brackets		{ get; set; }
		public bool DrawingTool		{ get; set; }
		public string BitmapDrawingToolConfigFilename { get; set; }

		public NoomModel2SandboxConfig()
		{
			Eraser = true;
			// -1 means "not set": ComputeConfig then keeps the pipes' MaxAtOnce, and for CamSize
			// uses the size derived from MaxValue.
			MaxValue = -1;
			CamSize = -1;
			Vertical = true;
			Horizontal = false;
			Equation = true;

			// Default item indices given to SetDefaultItem on each selector.
			ModelPipeV = 0;
			ModelPipeH = 0;
			ModelPipeGhost = 0;
			Brackets = false;
			DrawingTool = false;
			ControlHelp = false;
		}
	}
}

/*
 * Pipe and maximum settings for the single sandbox; only Eraser is set here, so the pipe flags
 * start false and MaxValue starts at 0.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Square100_Sandbox
{
    public class Square100SandboxConfig : ActivitySandboxConfig
    {
		public bool Pipe { get; set; }
		public bool Pipe1 { get; set; }
		public bool Pipe10 { get; set; }
		public int MaxValue { get; set; }

		public Square100SandboxConfig()
		{
			Eraser = true;
		}
	}
}

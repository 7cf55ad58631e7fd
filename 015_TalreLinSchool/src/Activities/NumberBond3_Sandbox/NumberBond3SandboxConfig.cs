/*
 * Holds the sandbox options read by NbrBondsSbx3.ComputeConfig: orientation, disk display and
 * ghost display, all on by default.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public class NumberBond3SandboxConfig : ActivitySandboxConfig
    {
        public bool IsVertical { get; set; }
        public bool ShowDisks { get; set; }
        public bool ShowGhost { get; set; }

        public NumberBond3SandboxConfig()
        {
            IsVertical = true;
            ShowDisks = true;
            ShowGhost = true;
        }
    }
}

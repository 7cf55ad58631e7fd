/*
 * Settings for the number-cut sandbox: the keypad range, and which equation rows appear after a
 * correct answer.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberCut_Sandbox
{
    public class NumberCutSandboxConfig : ActivitySandboxConfig
    {
        public int ClavierMax { get; set; }
        public bool ShowEquation { get; set; }
        public bool ShowSubtraction { get; set; }
        public bool ShowCommutativity { get; set; }

        /// <summary>
        /// Defaults are ClavierMax 20, addition and swapped rows shown, subtraction hidden, and
        /// ControlTool off.
        /// </summary>
        public NumberCutSandboxConfig() : base()
        {
            this.ControlTool = false;
            this.ClavierMax = 20;
            this.ShowEquation = true;
            this.ShowSubtraction = false;
            this.ShowCommutativity = true;
        }
    }
}

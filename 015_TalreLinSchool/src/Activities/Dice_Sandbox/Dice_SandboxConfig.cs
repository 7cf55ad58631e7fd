/*
 * Sandbox settings read by Dice_Sandbox.ComputeConfig: the die count for each kind, defaulting to
 * one Dice6Count die and zero of the others, with the base tool, input-mode and help controls
 * switched off.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Dice_Sandbox
{
    public class Dice_SandboxConfig : ActivitySandboxConfig
    {
        public int Dice6Count { get; set; }
        public int Dice10Count { get; set; }
        public int Dice100Count { get; set; }
        public Dice_SandboxConfig() : base()
        {
            ControlTool = false;
            ControlInputMode = false;
            ControlHelp = false;

            Dice6Count = 1;
        }
    }
}

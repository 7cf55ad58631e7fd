/*
 * Holds the sushi sandbox switches for which pipes, drag creators and belt are shown and which
 * machines are enabled; Sushi_Sandbox.ComputeConfig applies them.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Sushi_Sandbox
{
    public class SushiSandboxConfig : ActivitySandboxConfig
    {
        public bool BeltPipe { get; set;}
        public bool SushiPipeHorizontal { get; set; }
        public bool SushiPipeVertical { get; set; }
        public bool SushiDragCreatorHorizontal { get; set; }
        public bool SushiDragCreatorVertical { get; set; }
        /// <summary>
        /// MachinePartition and MachineQuotition both drive the single slasher, and either one
        /// being true shows it.
        /// </summary>
        public bool MachinePartition { get; set; }
        public bool MachineQuotition { get; set; }
        public bool MachineSpot { get; set; }
        public bool MachineRotator { get; set; }

        /// <summary>
        /// By default all pipes, the belt and every machine are on, the drag creators and
        /// ControlHelp are off, and Eraser is on.
        /// </summary>
        public SushiSandboxConfig() : base()
        {
            Eraser = true;
            BeltPipe = true;
            SushiPipeVertical = true;
            SushiPipeHorizontal = true;
            SushiDragCreatorHorizontal = false;
            SushiDragCreatorVertical = false;
            ControlHelp = false;
            MachinePartition = true;
            MachineQuotition = true;
            MachineSpot = true;
            MachineRotator = true;
        }
    }
}

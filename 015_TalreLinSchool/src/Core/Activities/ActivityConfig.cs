namespace TalreLin.School.Core.Activities {

    /// <summary>
    /// These defaults apply to any column the config table leaves out. Name defaults to the full
    /// type name.
    /// </summary>
    public class ActivityConfig : IConfig {
        public string Name              { get; set; }
        public int Version              { get; set; }
        // "Left UI" - The tools on the left side of the screen - Loupe, Play, Reset
        public bool ControlTool         { get; set; }
        public bool ControlInputMode    { get; set; }
        // "Right UI" - Help and Help Tools 
        public bool ControlHelp         { get; set; }
        // Used for the inpute mode experiments.
        public bool Eraser              { get; set; }

        /// <summary>
        /// Everything starts enabled except the eraser. ComputeConfig can later switch off
        /// ControlInputMode and ControlHelp, but it never switches them on.
        /// </summary>
        public ActivityConfig() {
            Name            = GetType().ToString();
            Version         = 0;
            ControlTool     = true;
            ControlInputMode= true;
            ControlHelp     = true;
            Eraser          = false;
        }
    }

    public class ActivitySandboxConfig : ActivityConfig {}

    public class ActivityQuizConfig : ActivityConfig {
        public int Step     { get; set; }
        public float Bombe  { get; set; }
        public int Back     { get; set; }

        public ActivityQuizConfig() {
            Step = 1;
            Bombe = -1;
            Back = 0;
        }
    }
        
}

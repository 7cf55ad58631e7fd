/*
 * Settings bag for the number-line sandbox activity: plain read-write properties, with the
 * constructor giving the values the activity starts from.
 */
using TalreLin.School.Core.Activities;
using Zenject;

namespace TalreLin.School.Activities.NumberLineD_Sandbox
{
    public class NumberLineDSandboxConfig : ActivitySandboxConfig
    {
        public bool   Pommes               { get; set; }
        public bool   Nums                 { get; set; }
        public bool   Number               { get; set; }
        public string LNums                { get; set; }
        public int    MaxValue             { get; set; }
        public int    MaxAtOnce            { get; set; }
        public bool   PipeL                { get; set; }
        public bool   PipeR                { get; set; }
        public int    MaxLine              { get; set; }
        public bool   ShowJojo             { get; set; }
        public bool   AnimWaitAtTen        { get; set; }
        public bool   ShowTens             { get; set; }
        public int    SizeMaxForZoom       { get; set; }
        public bool   ShowSubtraction      { get; set; }
        public bool   ActivateLaserMode    { get; set; }

        /// <summary>
        /// Properties not set here keep their C# defaults (false, 0, null), so Pommes, Nums,
        /// Number, MaxValue, PipeL and PipeR start off or zero.
        /// </summary>
        public NumberLineDSandboxConfig()
        {
            // Eraser and ControlHelp are inherited from ActivitySandboxConfig; this activity
            // starts with the eraser on and control help off.
            Eraser             = true;
            MaxLine            = 100;
            ShowJojo           = true;
            LNums              = "1|5";
            AnimWaitAtTen      = true;
            ShowTens           = true;
            SizeMaxForZoom     = 100;
            ShowSubtraction    = true;
            ActivateLaserMode  = true;
            MaxAtOnce          = -1;
            ControlHelp        = false;
        }
    }
}

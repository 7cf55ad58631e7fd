/*
 * Place value builder sandbox options: eraser, tool and input mode controls on, the help control
 * off, and decimal mode off by default.
 */
using TalreLin.School.Core.Activities;
using JetBrains.Annotations;

namespace TalreLin.School.Activities.PlaceValueBuilder_Sandbox
{
    [UsedImplicitly]
    public class PlaceValueBuilderSandboxConfig : ActivitySandboxConfig
    {
        public bool DecimalMode { get; set; }

        public PlaceValueBuilderSandboxConfig()
        {
            Eraser = true;
            ControlTool = true;
            ControlInputMode = true;
            ControlHelp = false;
            DecimalMode = false;
        }
    }
}

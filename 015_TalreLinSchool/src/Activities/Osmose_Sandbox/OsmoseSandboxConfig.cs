/*
 * Holds the Osmose sandbox options with their defaults: eraser on, a one-digit keypad and a
 * starting number that OsmoSandbox draws from 1 to 10 inclusive.
 */
using TalreLin.School.Core.Activities;
using JetBrains.Annotations;

namespace TalreLin.School.Activities.Osmose_Sandbox
{
    [UsedImplicitly]
    public class OsmoseSandboxConfig : ActivitySandboxConfig
    {
        public int MaxKeyPadCaracterCount { get; set; }

        public int InitialValueMin { get; set; }

        public int InitialValueMax { get; set; }

        public OsmoseSandboxConfig() : base()
        {
            Eraser = true;
            MaxKeyPadCaracterCount = 1;
            InitialValueMin = 1;
            InitialValueMax = 10;
        }
    }
}

/*
 * Settings for the number-line sandbox; the constructor defaults MaxValue to -1 and MaxLine to
 * 100.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberLineC_Sandbox
{
    public class NumberLineCSandboxConfig : ActivitySandboxConfig
    {
        public bool Nums { get; set; }
        public bool CMeters { get; set; }
        public bool Meters { get; set; }
        public int MaxValue { get; set; }
        public int MaxLine { get; set; }

        public NumberLineCSandboxConfig()
        {
            MaxValue = -1;
            MaxLine = 100;
        }
    }
}

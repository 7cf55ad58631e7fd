/*
 * Holds the time sandbox settings, some of which arrive as strings, and exposes them as typed
 * values that TimeSandboxManager.ComputeConfig reads. The string properties have private getters,
 * so only the derived properties read them. Each derived property compares its string
 * case-insensitively with one keyword. Null, empty or any other text gives the off setting.
 */
using TalreLin.School.Core.Tools.NumberSound;
using System;
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Time_Sandbox
{
    public class TimeSandboxConfig : ActivitySandboxConfig
    {
        public string RoundType { private get; set; }

        public string QuarterVariation { private get; set; }

        public string NegativeVariation { private get; set; }

        public bool ShowButton_12_24 { get; set; }
        public bool StartWith12 { get; set; }

        public bool DisplayDigitalTime { get; set; }

        /// <summary>
        /// Defaults give a 12-hour start, a hidden 12/24 button and a visible digital time, and
        /// turn off the base class's ControlTool and ControlInputMode.
        /// </summary>
        public TimeSandboxConfig()
        {
            ControlTool = false;
            ControlInputMode = false;

            ShowButton_12_24 = false;
            StartWith12 = true;

            DisplayDigitalTime = true;
        }

        /// <summary>
        /// Gets whether the rounded option is on or not
        /// </summary>
        public TimeSandboxManager.TimeRoundType Rounding
        {
            get
            {
                if (string.IsNullOrEmpty(RoundType))
                {
                    return TimeSandboxManager.TimeRoundType.None;
                }
                // Only "rounded", in any case, selects FiveMin. For example "Rounded" gives
                // FiveMin and "half" gives None, so HalfHour never comes from config.
                return (RoundType.ToLowerInvariant() == "rounded")
                    ? TimeSandboxManager.TimeRoundType.FiveMin
                    : TimeSandboxManager.TimeRoundType.None;
            }
        }


        public bool UseQuarterVariation
        {
            get
            {
                if (string.IsNullOrEmpty(QuarterVariation))
                {
                    return false;
                }
                // For example "WithQuarter" gives true and "quarter" gives false.
                return (QuarterVariation.ToLowerInvariant() == "withquarter");
            }
        }

        public bool UseNegativeVariation
        {
            get
            {
                if (string.IsNullOrEmpty(NegativeVariation))
                {
                    return false;
                }
                // For example "WITHNEGATIVE" gives true.
                return (NegativeVariation.ToLowerInvariant() == "withnegative");
            }
        }
    }
}

/*
 * Settings read by NumberlineStrategy_Sandbox.ComputeConfig: sign display, optional value and
 * ten-power bounds (both enabled by default), and the starting position and ten power.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox
{
  public class NumberlineStrategySandboxConfig : ActivitySandboxConfig
  {
    public bool ShowSigns { get; set; }

    public bool UseValueMinMax { get; set; } = true;
    public float ValueMin { get; set; }
    public float ValueMax { get; set; }

    public bool UseTenPowerMinMax { get; set; } = true;
    public int TenPowerMin { get; set; }
    public int TenPowerMax { get; set; }

    public double StartPosition { get; set; }
    public int StartTenPower { get; set; }

    /// <summary>
    /// Turns off the base config's tool and help controls for this sandbox.
    /// </summary>
    public NumberlineStrategySandboxConfig()
    {
      ControlTool = false;
      ControlHelp = false;
    }
  }
}

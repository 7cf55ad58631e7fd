/*
 * Holds the settings for one strategy quiz question: the solve type, locked points, equation,
 * number line bounds and start values, and display flags. The solve type is stored as text and
 * turned into the enum when it is read.
 */
using System;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz
{
  public class NumberlineStrategyQuizConfig : ActivityQuizConfig
  {
    public string QuizSolveType { get; set; }

    public NumberlineStrategySolveType OuizSolveType
    {
      get
      {
        // The text is matched to an enum name ignoring case. Null or empty text gives Make. A name
        // that matches no member makes Enum.Parse throw an ArgumentException.
        return !string.IsNullOrEmpty(this.QuizSolveType) ? (NumberlineStrategySolveType) Enum.Parse(typeof (NumberlineStrategySolveType), this.QuizSolveType, true) : NumberlineStrategySolveType.Make;
      }
    }

    public string LockedPoints { get; set; }

    public string EquationToSolve { get; set; }

    public float ValueMin { get; set; }

    public float ValueMax { get; set; }

    public int TenPowerMin { get; set; }

    public int TenPowerMax { get; set; }

    public double InitialPosition { get; set; }

    public int InitialTenPower { get; set; }

    public bool ShowSigns { get; set; }

    public bool DisableEquationView { get; set; }

    /// <summary>
    /// Both bound flags default to true, so BoundsNumberLine applies the min and max values unless
    /// a config turns them off.
    /// </summary>
    public bool UseTenPowerMinMax { get; set; } = true;

    public bool UseValueMinMax { get; set; } = true;

    public NumberlineStrategyQuizConfig() => this.Back = 1;
  }
}

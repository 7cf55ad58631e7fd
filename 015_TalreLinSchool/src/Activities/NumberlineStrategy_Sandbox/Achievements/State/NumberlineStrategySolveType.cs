/*
 * Lists the number-line strategy tasks: make, solve and reproduce.
 */
namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State
{
    public enum NumberlineStrategySolveType
    {
        Make, Solve, Reproduce
    }
}

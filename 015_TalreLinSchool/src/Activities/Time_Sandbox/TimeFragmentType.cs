/*
 * Lists time units from year down to second.
 */
namespace TalreLin.School.Activities.Time_Sandbox
{
    public enum TimeFragmentType
    {
        Year, Month, Day, Hour, Minute, Second
    }
}

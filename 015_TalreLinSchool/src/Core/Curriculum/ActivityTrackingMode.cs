/*
 * Switches activity tracking between enabled and disabled.
 */
namespace TalreLin.School.Core.Curriculum
{
    public enum ActivityTrackingMode
    {
        Enabled, Disabled
    }
}

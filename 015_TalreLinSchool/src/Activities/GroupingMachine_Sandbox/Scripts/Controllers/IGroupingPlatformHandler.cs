namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    /// <summary>
    /// Marks a handler of grouping platforms (the addition and removal handlers say what it does).
    /// </summary>
    public interface IGroupingPlatformHandler
    {
    }
}

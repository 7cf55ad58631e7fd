namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    /// <summary>
    /// Marks a handler of groupable entities (the addition and removal handlers say what it does).
    /// </summary>
    public interface IGroupableEntityHandler
    {
    }
}

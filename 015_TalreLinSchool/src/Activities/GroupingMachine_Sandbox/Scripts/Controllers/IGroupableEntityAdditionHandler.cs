/*
 * Callback interface that receives the GroupableEntity involved in an addition.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public interface IGroupableEntityAdditionHandler
    {
        void OnEntityAdded(GroupableEntity entity);
    }
}

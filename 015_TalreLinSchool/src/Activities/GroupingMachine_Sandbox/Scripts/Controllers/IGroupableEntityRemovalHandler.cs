/*
 * Callback interface that receives the GroupableEntity involved in a removal; it is the
 * counterpart of the addition handler.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public interface IGroupableEntityRemovalHandler
    {
        void OnEntityRemoved(GroupableEntity entity);
    }
}

/*
 * Callback interface that receives a GroupableEntity when it is added to a platform.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public interface IGroupingPlatformEntityAdditionHandler
    {
        void OnEntityAddedToPlatform(GroupableEntity entity);
    }
}

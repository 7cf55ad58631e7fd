/*
 * Callback interface that receives a GroupableEntity when it is removed from a platform.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public interface IGroupingPlatformEntityRemovalHandler
    {
        void OnEntityRemovedFromPlatform(GroupableEntity entity);
    }
}

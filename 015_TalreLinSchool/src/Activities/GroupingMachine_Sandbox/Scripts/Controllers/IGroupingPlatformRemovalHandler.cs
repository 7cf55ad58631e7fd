/*
 * Callback interface that receives a GroupingPlatform when it is removed from the scene.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public interface IGroupingPlatformRemovalHandler
    {
        void OnPlatformRemovedFromScene(GroupingPlatform platform);
    }
}

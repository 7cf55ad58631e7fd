/*
 * Callback interface that receives a GroupingPlatform when it is added to the scene.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public interface IGroupingPlatformAdditionHandler
    {
        void OnPlatformAddedToScene(GroupingPlatform platform);
    }
}

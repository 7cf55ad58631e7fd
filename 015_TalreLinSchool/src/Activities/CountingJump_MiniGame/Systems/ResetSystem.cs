/*
 * Resets the activity by calling OnReset on every active IResetable component on this system's
 * parent and its children.
 */
using System.Linq;
using TalreLin.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class ResetSystem : EntitySystem
    {
        public void Reset()
        {
            transform.parent.GetComponentsInChildren<IResetable>().ToList().ForEach(ir => {
                ir.OnReset();
            });
        }
    }
}

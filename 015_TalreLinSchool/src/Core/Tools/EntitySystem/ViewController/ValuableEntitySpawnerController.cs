/*
 * Controller binding the generic spawner controller to ValuableBase prefabs.
 */
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.EntitySystem.ViewController
{
    public class ValuableEntitySpawnerController : EntitySpawnerControllerBase<ValuableBase>
    {
    }
}

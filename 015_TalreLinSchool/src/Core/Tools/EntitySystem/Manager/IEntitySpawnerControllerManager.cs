/*
 * Registers and unregisters spawner controllers and returns the current controller for an element
 * type; the EntityType filter is optional and defaults to null.
 */
using TalreLin.School.Core.Tools.EntitySystem.EntityType;
using TalreLin.School.Core.Tools.EntitySystem.ViewController;

namespace TalreLin.School.Core.Tools.EntitySystem.Manager
{
    public interface IEntitySpawnerControllerManager
    {
        void Register(IEntitySpawnerController controller);
        void UnRegister(IEntitySpawnerController controller);
        IEntitySpawnerController<T> GetCurrentController<T>(EntityType.EntityType valuableType = null);
    }
}

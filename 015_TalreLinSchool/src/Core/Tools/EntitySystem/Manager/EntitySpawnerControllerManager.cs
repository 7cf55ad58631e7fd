/*
 * Keeps a registry of spawner controllers and finds the one that produces a given prefab type.
 * Controllers add and remove themselves, so a lookup only sees controllers alive at that moment.
 * When several controllers produce ValuableBase, an EntityType asset tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.EntitySystem.ViewController;

namespace TalreLin.School.Core.Tools.EntitySystem.Manager
{
    public class EntitySpawnerControllerManager : IEntitySpawnerControllerManager
    {
        private readonly List<IEntitySpawnerController> controllers = new List<IEntitySpawnerController>();

        /// <summary>
        /// Duplicates are ignored, so one controller registering twice is still found once and is
        /// removed by one UnRegister call.
        /// </summary>
        public void Register(IEntitySpawnerController controller)
        {
            if (!controllers.Contains(controller))
                controllers.Add(controller);
        }

        public void UnRegister(IEntitySpawnerController controller)
        {
            if (controllers.Contains(controller))
                controllers.Remove(controller);
        }

        public IEntitySpawnerController<T> GetCurrentController<T>(EntityType.EntityType valuableType = null)
        {
            var type = typeof(T);

            // The EntityType filter is applied only for ValuableBase with a non-null type. Any
            // other T, or a null type, returns the first controller registered for that prefab
            // type.
            var controller = type != typeof(Valuables.Scripts.ValuableBase) || valuableType == null
                ? controllers.FirstOrDefault(c => c.PrefabType == type)
                : controllers.FirstOrDefault(c => c.PrefabType == type && c.ValuableType == valuableType);


            // A failed lookup throws instead of returning null, so a missing controller shows up
            // at the call site.
            if (controller == null)
                throw new ArgumentException($"Can't find current spawner controller of type {type} {valuableType}");

            return controller as IEntitySpawnerController<T>;
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Entities
{
    /// <summary>The systems of a context, so that one system can reach another by type.</summary>
    public class EntitySystemManager
    {
        private readonly List<EntitySystem> systems = new List<EntitySystem>();

        public IReadOnlyList<EntitySystem> Systems => systems;

        public T GetSystem<T>() where T : EntitySystem => systems.OfType<T>().FirstOrDefault();

        internal void Register(EntitySystem system)
        {
            if (!systems.Contains(system))
                systems.Add(system);
        }

        internal void Unregister(EntitySystem system)
        {
            systems.Remove(system);
        }
    }
}

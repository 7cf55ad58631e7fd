using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Entities
{
    /// <summary>
    /// The live list of the T properties of all entities; systems read it, may reorder it, and
    /// listen to entities coming and going. entity is the first one (null when there is none).
    /// </summary>
    public class EntityModel<T> : List<T>, IEntityModel where T : EntityProperty
    {
        public event Action<T> OnEntityAdded;
        public event Action<T> OnEntityRemoved;

        public T entity => Count > 0 ? this[0] : null;

        public void UpdateModel(Entity entity)
        {
            foreach (T gone in this.Where(p => p.Entity == entity && !entity.Properties.Contains(p)).ToList())
            {
                Remove(gone);
                OnEntityRemoved?.Invoke(gone);
            }
            foreach (T property in entity.Properties.OfType<T>().Where(p => !Contains(p)).ToList())
            {
                Add(property);
                OnEntityAdded?.Invoke(property);
            }
        }

        public void ClearModel()
        {
            List<T> removed = this.ToList();
            Clear();
            removed.ForEach(p => OnEntityRemoved?.Invoke(p));
        }

        public Type GetModelType() => typeof(T);
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Entities
{
    /// <summary>
    /// The entity of a GameObject: the set of its EntityProperty components that are enabled and
    /// registered with the EntityManager.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        private readonly List<EntityProperty> properties = new List<EntityProperty>();

        public IReadOnlyList<EntityProperty> Properties => properties;

        internal void Add(EntityProperty property)
        {
            if (!properties.Contains(property))
                properties.Add(property);
        }

        internal void Remove(EntityProperty property)
        {
            properties.Remove(property);
        }
    }
}

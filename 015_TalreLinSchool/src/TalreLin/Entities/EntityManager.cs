/*
 * Tracks the entities that hold at least one registered property, and creates one model per
 * property type on first request. Registering or unregistering a property first updates that
 * entity's own list, then lets every existing model re-evaluate the entity. An entity leaves the
 * list once its last property is gone.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Entities
{
    /// <summary>
    /// Keeps the entities of a context and one shared model per property type, updated whenever a
    /// property is enabled or disabled.
    /// </summary>
    public class EntityManager
    {
        private readonly List<Entity> entities = new List<Entity>();
        private readonly Dictionary<Type, IEntityModel> models = new Dictionary<Type, IEntityModel>();

        public IReadOnlyList<Entity> Entities => entities;

        /// <summary>
        /// The cast holds because the model stored for typeof(T) was built as EntityModel&lt;T&gt;
        /// through MakeGenericType.
        /// </summary>
        public EntityModel<T> GetModel<T>() where T : EntityProperty => (EntityModel<T>)GetModel(typeof(T));

        public IEntityModel GetModel(Type propertyType)
        {
            if (!models.TryGetValue(propertyType, out IEntityModel model))
            {
                // A model created late is filled from every known entity, so it also covers
                // entities registered before it existed.
                model = (IEntityModel)Activator.CreateInstance(typeof(EntityModel<>).MakeGenericType(propertyType));
                models[propertyType] = model;
                foreach (Entity entity in entities)
                    model.UpdateModel(entity);
            }
            return model;
        }

        internal void Register(EntityProperty property)
        {
            property.Entity.Add(property);
            if (!entities.Contains(property.Entity))
                entities.Add(property.Entity);
            UpdateModels(property.Entity);
        }

        internal void Unregister(EntityProperty property)
        {
            property.Entity.Remove(property);
            // The models are updated before the entity is dropped, so they see it without this
            // property.
            UpdateModels(property.Entity);
            if (property.Entity.Properties.Count == 0)
                entities.Remove(property.Entity);
        }

        private void UpdateModels(Entity entity)
        {
            // Iterating a copy keeps the loop valid even if an update adds a model to the
            // dictionary.
            foreach (IEntityModel model in new List<IEntityModel>(models.Values))
                model.UpdateModel(entity);
        }
    }
}

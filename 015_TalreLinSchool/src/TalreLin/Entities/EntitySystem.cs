/*
 * Connects a scene behaviour to the entity framework when Zenject injects it. It registers with
 * the optional EntitySystemManager, then fills each [Enject] field with the model that the
 * EntityManager returns for that field's generic argument. OnDestroy unregisters it, so GetSystem
 * stops finding a destroyed system.
 */
using System;
using System.Reflection;
using TalreLin.Entities.Attributes;
using UnityEngine;
using Zenject;

namespace TalreLin.Entities
{
    /// <summary>
    /// Behaviour of a scene that works on entity models: its [Enject] EntityModel&lt;T&gt; fields are
    /// filled from the EntityManager when it is injected, and it finds the other systems of the
    /// context through the EntitySystemManager.
    /// </summary>
    public abstract class EntitySystem : MonoBehaviour
    {
        [InjectOptional]
        private EntityManager entityManager;

        [InjectOptional]
        private EntitySystemManager systemManager;

        [Inject]
        private void InjectEntitySystem()
        {
            systemManager?.Register(this);
            // Walking BaseType up to EntitySystem with DeclaredOnly reaches the private fields
            // declared at every subclass level, each exactly once.
            for (Type type = GetType(); type != typeof(EntitySystem); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    EnjectAttribute enject = field.GetCustomAttribute<EnjectAttribute>();
                    if (enject == null)
                        continue;
                    // With no EntityManager bound, a Required field throws, a MayBeNull field is
                    // skipped quietly, and any other field logs an error; in all three cases the
                    // field stays unset.
                    if (entityManager == null)
                    {
                        if (enject.Required)
                            throw new InvalidOperationException($"{GetType().Name}.{field.Name}: no EntityManager to enject from");
                        if (!enject.MayBeNull)
                            Debug.LogError($"{GetType().Name}.{field.Name}: no EntityManager to enject from");
                        continue;
                    }
                    // The field's first generic argument picks the model, so a field typed
                    // EntityModel<Health> asks GetModel for typeof(Health).
                    field.SetValue(this, entityManager.GetModel(field.FieldType.GetGenericArguments()[0]));
                }
            }
        }

        public virtual void Start()
        {
        }

        public virtual void OnDestroy()
        {
            systemManager?.Unregister(this);
        }

        public T GetSystem<T>() where T : EntitySystem => systemManager?.GetSystem<T>();
    }
}

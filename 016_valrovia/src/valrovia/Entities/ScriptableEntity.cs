using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Entities
{
    /// <summary>
    /// Generic ScriptableObject entity that keeps a serialized list of component assets of base
    /// type C and offers GameObject-like lookup, removal and creation of components by type. Single
    /// lookups scan the list in order and return the first match, or null or default. The plural
    /// forms yield every match lazily. AddComponent honours Unity's DisallowMultipleComponent
    /// attribute, caching per type whether it is present, and creates new components with
    /// ScriptableObject.CreateInstance.
    /// </summary>
    [CreateAssetMenu(fileName="Entity", menuName="Entity/Entity")]
    public class ScriptableEntity<C> : ScriptableObject, IEntity where C : ScriptableEntityComponent
    {
        [SerializeField]
        List<C> components;
        /// <summary>
        /// Uses the Unity instance ID, which is unique among loaded objects.
        /// </summary>
        public int Index => GetInstanceID();
        public Type ComponentBaseType => typeof(C);

        protected virtual void OnEnable()
        {
            // Creates the list when it is missing, so the lookups below never enumerate a null
            // list.
            components = components ?? new List<C>();
        }

        public IEntityComponent GetComponent(Type componentType)
        {
            foreach(var component in components)
            {
                if(componentType.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// CC may be any interface or class; when no component matches, the result is null, or
        /// default for value types.
        /// </summary>
        public CC GetComponent<CC>()
        {
            foreach(var component in components)
            {
                if(component is CC typedComponent)
                {
                    return typedComponent;
                }
            }
            return default(CC);
        }

        /// <summary>
        /// Yields lazily, so adding or removing components while enumerating the result throws from
        /// the underlying List.
        /// </summary>
        public IEnumerable<IEntityComponent> GetComponents()
        {
            foreach(var component in components)
            {
                yield return component;
            }
        }

        public IEnumerable<IEntityComponent> GetComponents(Type componentType)
        {
            foreach(var component in components)
            {
                if(componentType.IsInstanceOfType(component))
                {
                    yield return component;
                }
            }
        }

        public IEnumerable<CC> GetComponents<CC>()
        {
            foreach(var component in components)
            {
                if(component is CC typedComponent)
                {
                    yield return typedComponent;
                }
            }            
        }

        public void RemoveComponent(Type type)
        {
            var component = GetComponent(type);
            if(component != null)
            {
                components.Remove(component as C);
            }
        }

        /// <summary>
        /// Removes only the first match; RemoveComponents removes all of them.
        /// </summary>
        public void RemoveComponent<CC>()
        {
            var component = GetComponent<CC>();
            if(component != null)
            {
                components.Remove(component as C);
            }
        }

        public void RemoveComponents(Type type)
        {
            components.RemoveAll(c => type.IsInstanceOfType(c));
        }

        public void RemoveComponents<CC>()
        {
            components.RemoveAll(c => c is CC);
        }

        /// <summary>
        /// Static cache shared by all entities, filled once per component type on that type's first
        /// AddComponent.
        /// </summary>
        static Dictionary<Type, bool> disallowMultipleComponentMap = new Dictionary<Type, bool>();

        public IEntityComponent AddComponent(Type componentType)
        {
            bool disallowMultipleComponent;
            if(!disallowMultipleComponentMap.TryGetValue(componentType, out disallowMultipleComponent))
            {
                // Inherited attributes count, so a subclass of a type marked
                // DisallowMultipleComponent is also limited to one instance.
                disallowMultipleComponent = componentType.GetCustomAttributes(typeof(DisallowMultipleComponent), true).Length > 0;
                disallowMultipleComponentMap[componentType] = disallowMultipleComponent;
            }

            // The lookup uses IsInstanceOfType, so an existing component of a derived type also
            // blocks adding a restricted base type.
            if(disallowMultipleComponent && GetComponent(componentType) != null)
            {
                throw new ArgumentException("Multiple components of type " + componentType.Name + " are not allowed");
            }

            // IsSubclassOf excludes the type itself, so ScriptableEntityComponent itself cannot be
            // added, only types derived from it.
            if(!componentType.IsSubclassOf(typeof(ScriptableEntityComponent)))
            {
                throw new ArgumentException("The given component type does not inherit " + typeof(ScriptableEntityComponent).Name);
            }

            var component = CreateInstance(componentType) as C;
            components.Add(component);
            return component;
        }

        public CC AddComponent<CC>() where CC : IEntityComponent
        {
            // Delegates to the Type overload, so the same uniqueness and base-type checks apply.
            return (CC)AddComponent(typeof(CC));
        }

    }

    /// <summary>
    /// Empty base type; AddComponent rejects any type not derived from it.
    /// </summary>
    public class ScriptableEntityComponent : ScriptableObject, IEntityComponent
    {
        
    }
}

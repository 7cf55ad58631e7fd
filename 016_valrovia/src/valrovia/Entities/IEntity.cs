/*
 * Defines an entity built from components: each entity has an index and a base component type, and
 * components can be looked up, added or removed by runtime type or by generic parameter, one at a
 * time or in bulk.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VALROVIA.Entities
{
	public interface IEntity
	{
		int Index							{ get; }
		Type ComponentBaseType				{ get; }

		IEntityComponent GetComponent(Type componentType);
		C GetComponent<C>();
		IEnumerable<IEntityComponent> GetComponents();
		IEnumerable<IEntityComponent> GetComponents(Type componentType);
		IEnumerable<C> GetComponents<C>();

		IEntityComponent AddComponent(Type componentType);
		C AddComponent<C>() where C : IEntityComponent;
		void RemoveComponent(Type type);
		void RemoveComponent<C>();
		void RemoveComponents(Type type);
		void RemoveComponents<C>();
	}
}

/*
 * Entity asset built on ScriptableEntity over ScriptableEntityComponent, created from the Entity
 * menu.
 */
using UnityEngine;

namespace VALROVIA.Entities
{
    [CreateAssetMenu(fileName = nameof(Entity), menuName = "Entity/" + nameof(Entity))]
    public class Entity : ScriptableEntity<ScriptableEntityComponent>, IEntity
    {
    }
}

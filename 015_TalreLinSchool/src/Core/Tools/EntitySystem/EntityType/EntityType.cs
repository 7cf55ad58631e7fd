/*
 * Empty ScriptableObject whose asset instances serve as identity keys to tell spawner controllers
 * apart.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.EntitySystem.EntityType
{
    [CreateAssetMenu(fileName = "ValuableType", menuName = "ScriptableObjects/Entity Type", order = 0)]
    public class EntityType : ScriptableObject
    {
    }
}

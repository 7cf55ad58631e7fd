/*
 * Entity component asset with an int a, limited to 0–10 in the inspector.
 */
using UnityEngine;

namespace VALROVIA.Entities
{
    [CreateAssetMenu(fileName = nameof(ComponentA), menuName = "Entity/" + nameof(ComponentA))]
    public class ComponentA : ScriptableEntityComponent
    {
        [Range(0, 10)] public int a;
    }
}

/*
 * Entity component asset with a string b, edited in a text area 10 to 15 lines tall.
 */
using UnityEngine;

namespace VALROVIA.Entities
{
    [CreateAssetMenu(fileName = nameof(ComponentB), menuName = "Entity/" + nameof(ComponentB))]
    public class ComponentB : ScriptableEntityComponent
    {
        [TextArea(10,15)] public string b;
    }
}

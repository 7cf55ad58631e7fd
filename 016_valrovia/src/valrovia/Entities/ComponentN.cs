/*
 * Entity component with a float, a string and a multi-line string, grouped under an inspector
 * header.
 */
using UnityEngine;

namespace VALROVIA.Entities
{
    public class ComponentN : ScriptableEntityComponent
    {
        [Header("myThings")] public float a;
        public string b;
        [TextArea(1,5)] public string c;
    }
}

/*
 * Entity component with an int, a string and a material as plain serialized fields.
 */
using UnityEngine;

namespace VALROVIA.Entities
{
    public class ComponentC : ScriptableEntityComponent
    {
        public int c;
        public string hola;
        public Material material;
    }
}

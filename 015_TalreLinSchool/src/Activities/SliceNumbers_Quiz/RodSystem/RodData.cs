/*
 * Serializable plain data for one rod: unit system, target unit, value and its expression text,
 * gradation list and unit, integer min and max, and a prefab choice.
 */
using System.Collections.Generic;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    [System.Serializable]
    public class RodData
    {
        public TalreLin.UnitSystem.UnitSystem unitSystem;
        public string targetUnit;
        public float value;
        public string valueExpression;
        public List<int> gradation = new List<int>();
        public string gradationUnit;
        public int min;
        public int max;
        public RodPrefabNames prefab;
    }
}

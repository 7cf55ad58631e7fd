using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.UnitSystem
{
    /// <summary>
    /// The units of one quantity (lengths, masses, money...), each a multiple of the base unit.
    /// GetBaseValue turns a value given in a unit into base units (so cards in different units compare
    /// on one scale); ConvertValue turns a base value into the given unit. An unknown unit counts as the
    /// base unit.
    /// </summary>
    public class UnitSystem : ScriptableObject
    {
        [Serializable]
        public class Unit
        {
            public string name;
            public float factor = 1f;
        }

        [SerializeField] private List<Unit> units = new List<Unit>();

        public List<string> GetUnits()
        {
            return units.ConvertAll(u => u.name);
        }

        public float GetBaseValue(float value, string unit)
        {
            return value * GetFactor(unit);
        }

        public float ConvertValue(float value, string unit)
        {
            return value / GetFactor(unit);
        }

        private float GetFactor(string unit)
        {
            Unit found = units.Find(u => u.name == unit);
            return found != null ? found.factor : 1f;
        }
    }
}

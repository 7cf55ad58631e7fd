using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TalreLin.UnitSystem
{
    /// <summary>
    /// Works out a measurement written as a sum of quantities, such as "1m + 20cm" or "2kg - 300g", in the
    /// named unit system: each term is turned into base units and the signed terms are added. A term
    /// without a unit, or with a unit the system does not know, counts in base units.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/UnitSystem/Measurement Operation Calculator")]
    public class MeasurementOperationCalculator : ScriptableObject
    {
        [SerializeField] private List<UnitSystem> unitSystems = new List<UnitSystem>();

        private static readonly Regex Term = new Regex(@"([+-]?)\s*(\d+(?:[.,]\d+)?)\s*([^\d\s+-]*)");

        public float CalculateMeasurementOperation(string operation, string unitSystemName)
        {
            UnitSystem unitSystem = unitSystems.Find(u => u != null && u.name == unitSystemName);
            float total = 0f;
            foreach (Match term in Term.Matches(operation))
            {
                float value = float.Parse(term.Groups[2].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                if (unitSystem != null) value = unitSystem.GetBaseValue(value, term.Groups[3].Value);
                total += term.Groups[1].Value == "-" ? -value : value;
            }
            return total;
        }
    }
}

/*
 * Defines a currency asset: a unit label plus its denominations, each with a value, type and item
 * prefab. Lookups match values by exact float equality and yield null when no element has that
 * value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.Currency
{
    [CreateAssetMenu(fileName = "Currency", menuName = "We Want To Create/Currency", order = 1)]
    public class Currency : ScriptableObject
    {
        [SerializeField]
        public string unit;

        [SerializeField]
        public List<CurrencyElement> elements;

        public bool SupportsValue(float value)
        {
            return elements.Find((e) => e.value == value) != null;
        }

        public CurrencyElement  GetCurrencyElement(float value)
        {
            return elements.Find((e) => e.value == value);
        }
    }

    [System.Serializable]
    public class CurrencyElement
    {
        public float value;
        public api.CurrencyType type;
        public CurrencyItem prefab;
    }
}

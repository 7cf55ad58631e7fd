/*
 * Creates currency item objects from the current currency's prefabs. SetCurrencySettings must be
 * called first; it stores the currency and an ascending copy of its elements used to break amounts
 * down.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.Customer_Quiz.Currency.api;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.Currency
{
    public class CurrencyFactory
    {
        Currency currency;

        List<CurrencyElement> sortedElements;

        public void SetCurrencySettings(Currency currency)
        {
            this.currency = currency;
            sortedElements = currency.elements.OrderBy((_) => _.value).ToList();
        }

        /// <summary>
        /// Breaks an amount down greedily from the largest value, allowing 1% of the smallest value
        /// as rounding slack. With values 1, 2 and 5 and an amount of 8: 5 is taken, leaving 3. 5
        /// is now too big, so the index moves to 2, which leaves 1. 2 is too big, and 1 leaves 0,
        /// so the result is 5, 2, 1.
        /// </summary>
        public List<ICurrencyItem> CreateHeterogeneousSet(float amount)
        {
            var result = new List<ICurrencyItem>();

            var index = sortedElements.Count - 1;

            float tolerance = sortedElements[0].value * 0.01f;

            while (amount > tolerance)
            {
                var element = sortedElements[index];

                if (element.value <= amount + tolerance)
                {
                    amount -= element.value;

                    ICurrencyItem newCurrencyItem = MonoBehaviour.Instantiate(element.prefab.gameObject).GetComponent<ICurrencyItem>();

                    newCurrencyItem.Initialize(element.value, element.type, currency.unit);

                    result.Add(newCurrencyItem);
                }
                else
                {
                    index--;
                }
            }

            return result;
        }

        public List<ICurrencyItem> CreateHomogeneousSet(float amount, float currencyValue)
        {
            var result = new List<ICurrencyItem>();

            CurrencyElement element = currency.GetCurrencyElement(currencyValue);

            if (element != null)
            {
                // amount is a count, and a fractional count rounds up: 2.5 runs the loop three
                // times. Items get an empty unit, unlike those from CreateHeterogeneousSet.
                for (int i = 0; i < amount; i++)
                {
                    ICurrencyItem newCurrencyItem = MonoBehaviour.Instantiate(element.prefab.gameObject).GetComponent<ICurrencyItem>();

                    newCurrencyItem.Initialize(element.value, element.type, "");

                    result.Add(newCurrencyItem);
                }
            }
            else
            {
                Debug.Log("Current currency " + currency.name + " does not support currency items of value " + currencyValue.ToString());
            }

            return result;
        }
    }
}

/*
 * Keeps the register's currency items. Each currency value maps to one child box, and a flat list
 * tracks every added item, whether or not a box was found for it. Start takes the boxes from child
 * objects, and ConfigureDrawerBoxes pairs them with currency elements in list order; it must run
 * before items can be placed in boxes. Open and Close only activate or deactivate the drawer
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class CashRegisterDrawer : MonoBehaviour
    {
        [SerializeField]
        List<CashRegisterDrawerBox> boxes;

        /// <summary>
        /// Keyed by exact float value, so an item finds a box only when its Value equals an element
        /// value exactly.
        /// </summary>
        Dictionary<float, CashRegisterDrawerBox> currencyBoxMap = new Dictionary<float, CashRegisterDrawerBox>();

        List<Currency.CurrencyItem> items = new List<Currency.CurrencyItem>();

        public List<Currency.CurrencyItem> Items
        {
            get { return items; }
        }

        public void Start()
        {
            // Replaces any serialized list with the child boxes in hierarchy order.
            boxes = GetComponentsInChildren<CashRegisterDrawerBox>().ToList();
        }

        public void ConfigureDrawerBoxes(Currency.Currency currency)
        {
            int index = 0;

            // Elements beyond the number of boxes get no box. Their items are still listed but not
            // parented.
            foreach (var element in currency.elements)
            {
                if (index >= boxes.Count)
                {
                    break;
                }

                currencyBoxMap[element.value] = boxes[index];

                index++;
            }
        }

        public CashRegisterDrawerBox AddCurrencyItem(Currency.CurrencyItem item, bool updateLayout = true)
        {
            var box = GetBox(item);

            if (box)
            {
                box.Add(item, updateLayout);
            }

            // Duplicates are skipped, so each item is listed once.
            if (!items.Contains(item))
            {
                items.Add(item);
            }

            return box;
        }

        public void AddCurrencyItems(List<Currency.CurrencyItem> items, bool updateLayout = true)
        {
            foreach (var item in items)
            {
                var box = GetBox(item);

                if (box)
                {
                    box.Add(item, updateLayout);           
                }

                if (!this.items.Contains(item))
                {
                    this.items.Add(item);
                }
            }
        }

        public void RemoveCurrencyItems(List<Currency.CurrencyItem> items, bool updateLayout = true)
        {
            foreach (var item in items)
            {
                var box = GetBox(item);

                if (box)
                {
                    box.Remove(item);
                }

                if (this.items.Contains(item))
                {
                    this.items.Remove(item);
                }
            }
        }

        public CashRegisterDrawerBox GetBox(Currency.CurrencyItem item)
        {
            if (!currencyBoxMap.ContainsKey(item.Value))
            {
                return null;
            }

            return currencyBoxMap[item.Value];
        }

        public CashRegisterDrawerBox GetBox(float value)
        {
            if (!currencyBoxMap.ContainsKey(value))
            {
                return null;
            }

            return currencyBoxMap[value];
        }

        public void FlushDrawerBoxes()
        {
            foreach (var box in boxes)
            {
                box.Flush();
            }
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Clean()
        {
            // Unity's null comparison is true for destroyed objects, so this drops items destroyed
            // elsewhere, for example by EquilibrateDrawer.
            items.RemoveAll((i) => i == null || i.gameObject == null);
        }
    }
}

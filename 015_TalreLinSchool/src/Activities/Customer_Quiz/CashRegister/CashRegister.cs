/*
 * Drives an on-screen cash register: numeric pad keys build an integer amount shown on the screen
 * with the currency unit, Return hands that amount to ReturnActioned listeners and clears it, and
 * Backspace clears it. Initialize must run before key input, since it subscribes to the pad, gives
 * the factory the currency and stocks the drawer. The flag and drawer follow public state fields
 * that Update compares each frame with the last applied values, so other code only needs to assign
 * them. Key presses raise a flag that the next Update turns into one eye blink.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Activities;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class CashRegister : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField]
        Keyboard numericPad;

        public Keyboard NumericPad
        {
            get
            {
                return numericPad;
            }
        }

        [SerializeField]
        CashRegisterScreen screen;

        [SerializeField]
        CashRegisterEyes eyes;

        public CashRegisterEyes Eyes
        {
            get
            {
                return eyes;
            }
        }

        [SerializeField]
        CashRegisterFlag flag;

        [SerializeField]
        CashRegisterDrawer drawer;

        public CashRegisterDrawer Drawer
        {
            get
            {
                return drawer;
            }
        }

        [Header("Parameters (optional)")]
        [SerializeField]
        Currency.Currency currency;

        public Currency.Currency Currency
        {
            get
            {
                return currency;
            }
        }

        /// <summary>
        /// One factory per register. Initialize sets its currency before ConfigureDrawer and
        /// EquilibrateDrawer ask it for items.
        /// </summary>
        Currency.CurrencyFactory currencyFactory = new Currency.CurrencyFactory();

        public Currency.CurrencyFactory CurrencyFactory
        {
            get
            {
                return currencyFactory;
            }
        }

        public event ReturnActionedEvent ReturnActioned;
        public delegate void ReturnActionedEvent(int amount);

        public event NumericKeyActionedEvent NumericKeyActioned;
        public delegate void NumericKeyActionedEvent(KeyCode keycode, int amount);

        /// <summary>
        /// Raised for every key before the blockKeys check, so listeners also hear keys that are
        /// then ignored.
        /// </summary>
        public event KeyActionedBlockingRegardlessEvent KeyActionedBlockingRegardless;
        public delegate void KeyActionedBlockingRegardlessEvent();

        /// <summary>
        /// Other code assigns this field, and Update applies a change once by comparing it with
        /// flagStateOld. drawerState below works the same way.
        /// </summary>
        public CashRegisterFlagState flagState;
        CashRegisterFlagState flagStateOld;

        public CashRegisterDrawerState drawerState;
        CashRegisterDrawerState drawerStateOld;

        /// <summary>
        /// Screen width in characters, shared between the digits and the unit with its separating
        /// space.
        /// </summary>
        public int maxCaracters = 7;

        /// <summary>
        /// While this is true, only blockException gets past the check in OnKeyActioned.
        /// </summary>
        public bool blockKeys;
        public KeyCode blockException;
        public bool eyesCloseTrigger;

        int amount;
        /// <summary>
        /// Unit length plus one for the space between amount and unit; set in Initialize.
        /// </summary>
        int currencyUnitLength;

        public void Start()
        {
        }

        public void Update()
        {
            // Drops drawer items whose objects were destroyed since the last frame.
            drawer.Clean();

            if (eyesCloseTrigger)
            {
                eyes.BlinkMultiple(1);
                eyesCloseTrigger = false;
            }

            if (flagState != flagStateOld)
            {
                UpdateFlagState();
            }

            if (drawerState != drawerStateOld)
            {
                UpdateDrawerState();
            }
        }

        /// <summary>
        /// Needs a currency already set, since it prints the unit.
        /// </summary>
        public void Reset()
        {
            amount = 0;
            screen.SetText(amount.ToString() + " " + currency.unit);
            flagState = CashRegisterFlagState.Closed;
            drawerState = CashRegisterDrawerState.Closed;
        }

        /// <summary>
        /// A null argument falls back to the serialized currency.
        /// </summary>
        public void Initialize(Currency.Currency currency = null)
        {
            if (currency == null)
            {
                currency = this.currency;
            }

            this.currency = currency;

            numericPad.KeyActioned += OnKeyActioned;

            currencyFactory.SetCurrencySettings(currency);

            currencyUnitLength = currency.unit.Length + 1;

            ConfigureDrawer();

            // Applied directly because the old fields may already equal the current ones, and then
            // Update would never apply them.
            UpdateFlagState();
            UpdateDrawerState();
        }

        public void SimulateKeyActioned(KeyCode keycode)
        {
            OnKeyActioned(keycode);
        }

        /// <summary>
        /// Tops up each box to five items, so a box with 3 children gets 2 new ones. A fuller box
        /// queues its children from the last one down to index 8 for removal. Queued items are
        /// detached from the drawer before they are destroyed.
        /// </summary>
        public void EquilibrateDrawer()
        {
            var itemsToAdd = new List<Currency.CurrencyItem>();
            var itemsToRemove = new List<Currency.CurrencyItem>();

            foreach (var element in currency.elements)
            {
                var box = drawer.GetBox(element.value);

                if (box.transform.childCount < 5)
                {
                    currencyFactory.CreateHomogeneousSet(5 - box.transform.childCount, element.value).ForEach(i => itemsToAdd.Add(i as Currency.CurrencyItem));
                    continue;
                }

                if (box.transform.childCount > 7)
                {
                    for (int i = box.transform.childCount - 1; i > 7; i--)
                    {
                        itemsToRemove.Add(box.transform.GetChild(i).GetComponent<Currency.CurrencyItem>());
                    }
                }
            }

            itemsToAdd.ForEach(i => i.orientation = global::TalreLin.School.Activities.Customer_Quiz.Currency.CurrencyItemOrientation.Perspective);

            drawer.RemoveCurrencyItems(itemsToRemove, true);
            drawer.AddCurrencyItems(itemsToAdd, true);

            itemsToRemove.ForEach(i => Destroy(i.gameObject));
        }

        void ConfigureDrawer()
        {
            drawer.ConfigureDrawerBoxes(currency);

            var items = new List<Currency.CurrencyItem>();

            foreach (var element in currency.elements)
            {
                // The int overload of Random.Range excludes the upper bound, so each element gets
                // 5, 6 or 7 items.
                currencyFactory.CreateHomogeneousSet(UnityEngine.Random.Range(5, 8), element.value).ForEach(i => items.Add(i as Currency.CurrencyItem));
            }

            items.ForEach(i => i.orientation = global::TalreLin.School.Activities.Customer_Quiz.Currency.CurrencyItemOrientation.Perspective);

            drawer.AddCurrencyItems(items);
        }

        void UpdateDrawerState()
        {
            switch (drawerState)
            {
                case CashRegisterDrawerState.Closed:
                    drawer.Close();
                    break;
                case CashRegisterDrawerState.Open:
                    drawer.Open();
                    break;
            }

            drawerStateOld = drawerState;
        }

        void UpdateFlagState()
        {
            // A state whose value is above zero shows the flag, passing true only for OpenRight.
            // Zero or below hides it.
            if (flagState > 0)
            {
                flag.Show(flagState == CashRegisterFlagState.OpenRight ? true : false);
            }
            else
            {
                flag.Hide();
            }

            flagStateOld = flagState;
        }

        void OnKeyActioned(KeyCode keycode)
        {
            if (KeyActionedBlockingRegardless != null)
            {
                KeyActionedBlockingRegardless();
            }

            if (blockKeys && blockException != keycode)
            {
                return;
            }

            if (keycode >= KeyCode.Keypad0 && keycode <= KeyCode.Keypad9)
            {
                // Accepts a digit only if the grown amount still fits. With maxCaracters 7 and a
                // three-letter unit the limit is 3 digits: 57 takes another digit, but 573 does
                // not. A rejected digit still notifies listeners and redraws the unchanged amount.
                if (amount.ToString().Length + 1 <= maxCaracters - currencyUnitLength)
                {
                    amount *= 10;

                    // Enum subtraction gives the digit, e.g. Keypad4 minus Keypad0 is 4. Starting
                    // from 0, the first digit simply replaces it.
                    amount += keycode - KeyCode.Keypad0;

                    eyesCloseTrigger = true;
                }

                if (NumericKeyActioned != null)
                {
                    NumericKeyActioned(keycode, amount);
                }

                screen.SetText(amount.ToString() + " " + currency.unit);
            }
            else if (keycode == KeyCode.Return)
            {
                eyesCloseTrigger = true;

                if (ReturnActioned != null)
                {
                    ReturnActioned(amount);
                }

                // Cleared after listeners have read it. The screen is not redrawn here, so it
                // keeps the submitted figure until the next key.
                amount = 0;
            }
            else if (keycode == KeyCode.Backspace)
            {
                eyesCloseTrigger = true;
                amount = 0;
                screen.SetText(amount.ToString() + " " + currency.unit);
            }
        }


        /// <summary>
        /// The drawer's own list, as returned by its Items property.
        /// </summary>
        public List<Currency.CurrencyItem> Items
        {
            get
            {
                return drawer.Items;
            }
        }
    }
}

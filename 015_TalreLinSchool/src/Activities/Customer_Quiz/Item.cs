/*
 * Shows an item's price tag. Update notices changes to the public price or unit, rewrites both
 * texts and moves the unit label to the right of the digits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz
{
    public class Item : MonoBehaviour
    {
        [SerializeField]
        private Transform stack;

        [SerializeField]
        private TextMesh text;

        [SerializeField]
        private TextMesh unitText;

        public float price;
        public float priceOld;
        public string unit;
        public string unitOld;

        public Transform Stack
        {
            get
            {
                return stack;
            }
        }

        public void Update()
        {
            if (price != priceOld ||
                unit != unitOld)
            {
                UpdatePrice();
            }
        }

        private void UpdatePrice()
        {
            text.text = price.ToString();

            unitText.text = unit;

            // The offset grows by 0.3 per integer digit. A price of 125 has floor(log10) + 1 = 3
            // digits, giving 0.2 + 0.9 = 1.1.
            var xPos = 0.2f + ((Mathf.Floor(Mathf.Log10(price)) + 1) * 0.3f);

            unitText.gameObject.transform.localPosition = new Vector3(xPos, 0, 0);

            priceOld = price;
            unitOld = unit;
        }
    }
}

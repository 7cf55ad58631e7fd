/*
 * Holds a stack of currency items as child transforms, lays them out through an IDistributor on
 * the same object and keeps only the top child's collider enabled. Update notices any change in
 * child count, whatever caused it, and refreshes the colliders at that point.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.Customer_Quiz.Currency;
using TalreLin.School.Core.Layouts;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class CashRegisterDrawerBox : MonoBehaviour
    {
        IDistributor layoutContainer;

        int childCount;

        public void Start()
        {
            layoutContainer = GetComponent<IDistributor>();
        }

        public void Update()
        {
            if (childCount != transform.childCount)
            {
                UpdateCollidersEnable();
                childCount = transform.childCount;
            }
        }

        public void Add(CurrencyItem item, bool updateLayout = true)
        {
            // Passing false keeps the item's local position, rotation and scale rather than its
            // world pose, and the new child's index goes to the layout.
            item.transform.SetParent(transform, false);

            if (updateLayout)
            {
                layoutContainer.UpdateLayout(transform.childCount - 1);
            }
        }

        void UpdateCollidersEnable()
        {
            foreach (Transform child in transform)
            {
                child.GetComponent<Collider>().enabled = false;
            }

            // Only the last child stays enabled. Every child needs a Collider component.
            if (transform.childCount > 0)
            {
                transform.GetChild(transform.childCount - 1).GetComponent<Collider>().enabled = true;
            }
        }

        public void Remove(CurrencyItem item)
        {
            foreach (Transform child in transform)
            {
                if (child == item.transform)
                {
                    // Only a removal below the top child triggers a layout update, with -1 as
                    // Flush uses.
                    bool wasLast = child == transform.GetChild(transform.childCount - 1);
                    item.transform.SetParent(null);

                    if (!wasLast)
                    {
                        layoutContainer.UpdateLayout(-1);
                    }
                }
            }
        }

        public void Remove(int amount)
        {
        }

        public void Flush()
        {
            List<Transform> items = new List<Transform>();

            foreach (Transform child in transform)
            {
                items.Add(child);
            }

            // Destroy is deferred to the end of the frame, so the children are still attached when
            // UpdateLayout runs.
            items.ForEach((t) => Destroy(t.gameObject));

            layoutContainer.UpdateLayout(-1);
        }
    }
}

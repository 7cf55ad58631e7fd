/*
 * Turns a quiz config into priced shop items. GetPriceList picks the prices, and GetItems redraws
 * them up to ten times while they equal the previous call's list. It then pairs each price with a
 * prefab whose setting covers it. During one GetItems call each setting remembers the first price
 * it was used for, so equal prices share a prefab and other prices prefer other settings. The
 * random getters ignore prices.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.Customer_Quiz.Currency;
using TalreLin.School.Utilities;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.Customer_Quiz.Settings
{
    [CreateAssetMenu(fileName = "ItemSettings", menuName = "We Want To Create/ItemSettings", order = 1)]
    public class ItemSettings : ScriptableObject
    {
        public List<ItemSetting> itemSettings;

        /// <summary>
        /// The last list returned, kept on the asset instance so that consecutive calls can differ.
        /// </summary>
        List<int> priceListOld;

        private List<int> GetPriceList(CustomerQuizConfig settings)
        {
            List<int> result = new List<int>();

            // Fixed prices form a chain: Price2 counts only after a nonzero Price1, and Price3
            // only after a nonzero Price2.
            if (settings.Price1 != 0)
            {
                result.Add(settings.Price1);
                if (settings.Price2 != 0)
                {
                    result.Add(settings.Price2);

                    if (settings.Price3 != 0)
                    {
                        result.Add(settings.Price3);
                    }
                }
            }
            else
            {
                for (var i = 0; i < settings.ItemCount; i++)
                {
                    float min = settings.MinPrice;
                    // Whole-number bounds are widened by 0.49 so that rounding gives the end
                    // values about the same share as the others. Min 1 and Max 5 draw from 0.51 to
                    // 5.49, and each of 1 to 5 gets roughly one unit of that span.
                    if (Mathf.Round(settings.MinPrice) == min)
                    {
                        min = min - 0.49f;
                    }

                    float max = settings.MaxPrice;
                    if (Mathf.Round(settings.MaxPrice) == max)
                    {
                        max = max + 0.49f;
                    }

                    float price = Mathf.Round(UnityEngine.Random.Range(min, max));

                    // The first item always keeps its drawn price. Later items are replaced
                    // according to the mode.
                    if (i > 0 && settings.ModeAdd != "Normal")
                    {
                        if (settings.ModeAdd == "Only1")
                        {
                            price = 1;
                        }
                        if (settings.ModeAdd == "Only5")
                        {
                            price = 5;
                        }
                        if (settings.ModeAdd == "Only10")
                        {
                            price = 10;
                        }
                        if (settings.ModeAdd == "Only20")
                        {
                            price = 20;
                        }
                        if (settings.ModeAdd == "Only1And5")
                        {
                            // The int overload of Random.Range excludes 2, so both values have an
                            // even chance.
                            price = UnityEngine.Random.Range(0, 2) > 0 ? 1 : 5;
                        }
                        if (settings.ModeAdd == "Only5And10")
                        {
                            price = UnityEngine.Random.Range(0, 2) > 0 ? 5 : 10;
                        }
                        if (settings.ModeAdd == "Only10And20")
                        {
                            price = UnityEngine.Random.Range(0, 2) > 0 ? 10 : 20;
                        }
                    }

                    result.Add(Mathf.RoundToInt(price));
                }
            }

            return result;
        }

        private bool AreListIdentical(List<int> l1, List<int> l2)
        {
            // null counts as different, so the first call never redraws.
            if (l1 == null || l2 == null)
            {
                return false;
            }

            if (l1.Count != l2.Count)
            {
                return false;
            }

            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                {
                    return false;
                }
            }

            return true;
        }

        public List<Item> GetItems(CustomerQuizConfig settings, global::TalreLin.School.Activities.Customer_Quiz.Currency.Currency currency, IInstantiator instantiator)
        {
            List<Item> result = new List<Item>();

            itemSettings.Shuffle();

            itemSettings.ForEach(i =>
            {
                // Clears the price each setting claimed in the previous call.
                i.FixedPrice = 0;
            });

            var priceList = GetPriceList(settings);

            int count = 0;

            // count++ < 10 allows at most ten redraws. After that, a repeated list is kept.
            while (AreListIdentical(priceListOld, priceList) && count++ < 10)
            {
                priceList = GetPriceList(settings);
            }

            priceListOld = priceList;

            for (var i = 0; i < settings.ItemCount && i < priceList.Count; i++)
            {
                // Stops at the end of the price list. With fixed prices it
                // holds only the non-zero Price values.
                float price = priceList[i];

                Item itemPrefab = GetItemPrefabInRange(price);

                if (itemPrefab == null)
                {
                    // The fallback ignores claimed prices, so any setting whose range holds the
                    // price is reused and takes the new price.
                    itemPrefab = GetItemPrefabInRange(price, false);
                }

                Item item = instantiator.InstantiatePrefabForComponent<Item>(itemPrefab);

                item.price = price;

                item.unit = currency.unit;

                result.Add(item);
            }

            return result;
        }

        private Item GetItemPrefabInRange(float price, bool fixedPrice = true)
        {
            foreach (var itemSetting in itemSettings)
            {
                // While fixedPrice is true, a setting that has claimed a price accepts only that
                // same price.
                if (itemSetting.FixedPrice > 0 & fixedPrice == true)
                {
                    if (itemSetting.FixedPrice == price)
                    {
                        return itemSetting.itemPrefab;
                    }

                    continue;
                }

                // An inclusive range check. With settings A covering 1 to 5 and B covering 1 to
                // 10, in that order, and prices 3, 3, 7: the first 3 claims A, the second 3
                // matches A's claim, and 7 skips A and claims B.
                if (Mathf.Clamp(price, itemSetting.minPrice, itemSetting.maxPrice) == price)
                {
                    itemSetting.FixedPrice = price;
                    return itemSetting.itemPrefab;
                }
            }

            return null;
        }

        public Item GetRandomItemPrefab()
        {
            // Picks uniformly; the int overload of Random.Range excludes Count.
            return itemSettings[UnityEngine.Random.Range(0, itemSettings.Count)].itemPrefab;
        }

        public Item GetRandomItem(global::TalreLin.School.Activities.Customer_Quiz.Currency.Currency currency)
        {
            // Uses plain Instantiate rather than the Zenject instantiator, and sets only the unit,
            // so the price stays as it is on the prefab.
            var item = UnityEngine.Object.Instantiate(itemSettings[UnityEngine.Random.Range(0, itemSettings.Count)].itemPrefab);
            item.unit = currency.unit;
            return item;
        }
    }

    /// <summary>
    /// Price range for one item prefab. fixedPrice is private and not serialized, so it exists only
    /// at runtime for GetItemPrefabInRange.
    /// </summary>
    [System.Serializable]
    public class ItemSetting
    {
        public Item itemPrefab;
        public float minPrice;
        public float maxPrice;
        private float fixedPrice;

        public float FixedPrice
        {
            get { return fixedPrice; }
            set { fixedPrice = value; }
        }
    }
}

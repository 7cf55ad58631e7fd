/*
 * A non-negative number stored as one entry per place, where the place is the power of ten and
 * each entry holds a count. Entries are not carried, so a place may hold 12. The entries live in a
 * dictionary keyed by place. Unity serializes them through a mirrored list, which the two
 * serialization callbacks copy to and from the dictionary. GetValue() folds the entries into a
 * double as the sum of value times ten to the place, and CompareTo uses that total, while Equals
 * compares place by place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreLin.School.Core.Utilities;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Model
{
    [Serializable]
    public class PlaceValueNumber : ISerializationCallbackReceiver, IEquatable<PlaceValueNumber>, IComparable<PlaceValueNumber>
    {
        /// <summary>
        /// Sorted by ascending place on every enumeration.
        /// </summary>
        public IEnumerable<PlaceValue> PlaceValues => placeValueMap.Values.OrderBy(p => p.place);

        [SerializeField]
        private List<PlaceValue> placeValues;

        private Dictionary<int, PlaceValue> placeValueMap = new Dictionary<int, PlaceValue>();

        private int radix;

        public PlaceValueNumber() { }

        /// <summary>
        /// Adds one entry for every place from the lowest to the highest digit NumberUtility
        /// reports, including places whose digit is zero.
        /// </summary>
        public PlaceValueNumber(float number)
        {
            int min = NumberUtility.GetMinDigit(number);
            int max = NumberUtility.GetMaxDigit(number);
            for (int i = min; i <= max; i++)
            {
                SetValue(i, NumberUtility.GetDigitValue(number, i));
            }
        }

        /// <summary>
        /// Copies through SetValue, which creates a new entry for each place, so the copy shares no
        /// entries with the source.
        /// </summary>
        public PlaceValueNumber(PlaceValueNumber other)
        {
            foreach (PlaceValue otherPlaceValue in other.PlaceValues)
            {
                SetValue(otherPlaceValue.place, otherPlaceValue.value);
            }
        }

        public PlaceValueNumber(IPlaceValueNumber other)
        {
            foreach (PlaceValue otherPlaceValue in other.PlaceValues)
            {
                SetValue(otherPlaceValue.place, otherPlaceValue.value);
            }
        }

        /// <summary>
        /// A place with no entry yields a new zero entry, which is not added to the map.
        /// </summary>
        public PlaceValue GetPlaceValue(int place)
        {
            PlaceValue placeValue;
            if (!placeValueMap.TryGetValue(place, out placeValue))
            {
                placeValue = new PlaceValue(place, 0);
            }
            return placeValue;
        }

        public bool ContainsValue(int place)
        {
            return placeValueMap.ContainsKey(place);
        }

        /// <summary>
        /// Only negative values are rejected; there is no upper bound and no carry into the next
        /// place.
        /// </summary>
        public void SetValue(int place, int value)
        {
            if (value < 0) throw new ArgumentException("Given value is less than zero");
            PlaceValue placeValue = new PlaceValue();
            if (placeValueMap.TryGetValue(place, out placeValue))
            {
                placeValue.value = value;
                placeValueMap[place] = placeValue;
                return;
            }

            placeValueMap[place] = new PlaceValue(place, value);
        }

        public int GetValue(int place)
        {
            PlaceValue placeValue = new PlaceValue();

            if (placeValueMap.TryGetValue(place, out placeValue))
            {
                return placeValue.value;
            }

            return 0;
        }

        /// <summary>
        /// With 3 at place 1, AddValue(1, -5) throws "Result value less than zero: 3 + (-5)". A
        /// place with no entry goes through SetValue, which also throws for a negative value.
        /// </summary>
        public void AddValue(int place, int value)
        {
            PlaceValue placeValue = new PlaceValue();

            if (placeValueMap.TryGetValue(place, out placeValue))
            {
                if (placeValue.value + value < 0)
                {
                    throw new ArgumentException("Result value less than zero: " + placeValue.value + " + " + (Math.Sign(value) == -1 ? "(" + value + ")" : $"{value}"));
                }
                placeValue.value += value;
                placeValueMap[place] = placeValue;
                return;
            }

            SetValue(place, value);
        }

        /// <summary>
        /// Loops over every place from min to max, gaps included, and missing places contribute 0.
        /// For entries {1: 2, -1: 5} this gives 2·10 + 0 + 5·0.1 = 20.5; an empty number gives 0.
        /// </summary>
        public double GetValue()
        {
            int min, max;
            double number = 0.0;
            GetMinMax(out min, out max);
            for (int i = min; i <= max; i++)
            {
                number += (GetValue(i) * Math.Pow(10, i));
            }
            return number;
        }

        private void GetMinMax(out int min, out int max)
        {
            // When the map is empty, both bounds are 0, so callers still visit place 0 once.
            min = placeValueMap.Count > 0 ? int.MaxValue : 0;
            max = placeValueMap.Count > 0 ? int.MinValue : 0;

            foreach (KeyValuePair<int, PlaceValue> pair in placeValueMap)
            {
                if (pair.Key < min) min = pair.Key;
                if (pair.Key > max) max = pair.Key;
            }
        }

        public override string ToString()
        {
            int min, max;
            GetMinMax(out min, out max);
            return ToString(min, max);
        }

        /// <summary>
        /// Writes from the highest place down, separated by bars; {2: 1, 0: 3} gives "1|0|3", and
        /// an empty number gives "0". If minPlace is greater than maxPlace, the result is an empty
        /// string.
        /// </summary>
        public string ToString(int minPlace, int maxPlace)
        {
            StringBuilder builder = new StringBuilder();
            for(int i = maxPlace; i >= minPlace; i--)
            {
                builder.Append(GetValue(i));
                if(i != minPlace)
                {
                    builder.Append("|");
                }
            }
            return builder.ToString();
        }

        public void Clear()
        {
            placeValueMap.Clear();
        }

        /// <summary>
        /// Checks both directions with missing places read as 0, so an explicit zero entry equals
        /// an absent place.
        /// </summary>
        public bool Equals(PlaceValueNumber other)
        {
            foreach (PlaceValue otherPlaceValue in PlaceValues)
            {
                if (other.GetValue(otherPlaceValue.place) != otherPlaceValue.value) return false;
            }

            foreach (PlaceValue placeValue in other.PlaceValues)
            {
                if (GetValue(placeValue.place) != placeValue.value) return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors the dictionary into the serialized list in ascending place order.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            placeValueMap = placeValueMap ?? new Dictionary<int, PlaceValue>();
            placeValues = placeValues ?? new List<PlaceValue>();
            placeValues.Clear();
            foreach (PlaceValue placevalue in PlaceValues)
            {
                placeValues.Add(placevalue);
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from the list. Only an entry whose place equals the previous
        /// entry's place is moved up one place, so the places [0, 0, 1] become 0, 1, 2.
        /// Non-adjacent duplicates still overwrite one another.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            placeValues = placeValues ?? new List<PlaceValue>();
            placeValueMap = placeValueMap ?? new Dictionary<int, PlaceValue>();
            placeValueMap.Clear();

            int previousPlace = 0;

            //For 3.1.0 PUP's special edition we added support for the degenerate case in which there are 
            // two place values in the same place, we need to handle it so that data for this PUP is still usable
            for (int i = 0, count = placeValues.Count; i < count; i++)
            {
                PlaceValue placeValue = placeValues[i];
                if(i > 0 && previousPlace == placeValue.place)
                {
                    placeValue.place++;
                    previousPlace = placeValue.place; //This we need because the next index can be the incremented place, so it can't be used for checking against the next
                }

                placeValueMap[placeValue.place] = placeValue;
                previousPlace = placeValue.place;
            }
        }

        /// <summary>
        /// Compares the double totals only, so 12 in place 0 and 1 in place 1 with 2 in place 0
        /// compare as equal while Equals returns false.
        /// </summary>
        public int CompareTo(PlaceValueNumber other)
        {
            return GetValue().CompareTo(other.GetValue());
        }
    }
}

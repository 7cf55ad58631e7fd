/*
 * A MonoBehaviour that owns a PlaceValueNumber, forwards reads to it, and raises
 * onPlaceValueChanged after each change. SetState and GetState copy the number in and out, so no
 * caller holds the internal instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Model
{
    public class PlaceValueNumberModel : MonoBehaviour, IStateable<PlaceValueNumber>
    {
        public delegate void PlaceValueEvent(PlaceValue placeValue);
        public delegate void PlaceValueNumberEvent(PlaceValueNumber placeValue);

        public event PlaceValueEvent onPlaceValueChanged;
        public event PlaceValueNumberEvent onPlaceValueNumberSet;

        public IEnumerable<PlaceValue> PlaceValues => state.PlaceValues;

        private PlaceValueNumber state = new PlaceValueNumber();
        /// <summary>
        /// True only while onPlaceValueNumberSet handlers run inside SetState.
        /// </summary>
        private bool settingUp;

        private void Awake()
        {
            // Replaces the instance made by the field initializer, so values set before Awake are
            // discarded.
            state = new PlaceValueNumber();
        }

        /// <summary>
        /// The event fires after the update and carries the entry as it now is.
        /// </summary>
        public void AddValue(int place, int value)
        {
            state.AddValue(place, value);
            onPlaceValueChanged?.Invoke(state.GetPlaceValue(place));
        }

        public bool ContainsValue(int place)
        {
            return state.ContainsValue(place);
        }

        public int GetValue(int place)
        {
            return state.GetValue(place);
        }

        public void SetValue(int place, int value)
        {
            state.SetValue(place, value);
            onPlaceValueChanged?.Invoke(state.GetPlaceValue(place));
        }

        public override string ToString()
        {
            return state.ToString();
        }

        public double GetValue()
        {
            return state.GetValue();
        }

        public string ToString(int minPlace, int maxPlace)
        {
            return state.ToString(minPlace, maxPlace);
        }

        /// <summary>
        /// The places are snapshotted before clearing so listeners get one event for each former
        /// place. GetPlaceValue then returns a zero entry for each of them.
        /// </summary>
        public void Clear()
        {
            var placeValues = state.PlaceValues.ToArray();
            state.Clear();
            foreach (PlaceValue placeValue in placeValues)
            {
                onPlaceValueChanged?.Invoke(state.GetPlaceValue(placeValue.place));
            }
        }

        public PlaceValue GetPlaceValue(int place)
        {
            return state.GetPlaceValue(place);
        }

        /// <summary>
        /// The per-place events carry entries read from the argument, and the whole-number event
        /// receives the argument itself rather than the internal copy.
        /// </summary>
        public void SetState(PlaceValueNumber activityProgression)
        {
            state = new PlaceValueNumber(activityProgression);
            foreach (PlaceValue placeValue in PlaceValues)
            {
                onPlaceValueChanged?.Invoke(activityProgression.GetPlaceValue(placeValue.place));
            }

            settingUp = true;
            onPlaceValueNumberSet?.Invoke(activityProgression);
            settingUp = false;
        }

        /// <summary>
        /// Returns a copy, so a caller's changes do not reach the model or raise events.
        /// </summary>
        public PlaceValueNumber GetState()
        {
            return new PlaceValueNumber(state);
        }
    }
}

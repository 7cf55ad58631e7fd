/*
 * Shows the plain number that the place values add up to, recalculated from every stored place on
 * each change.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueNumberTotalView : PlaceValueNumberView
    {
        [SerializeField] private Text text;

        /// <summary>
        /// Each place contributes value × 10^place, so {0: 3, 2: 1} shows 103, and a value of 5 at
        /// place -1 adds 0.5.
        /// </summary>
        public override void SetPlaceValue(int place, int value)
        {
            placeValueMap[place] = value;
                
            float total = 0;
            foreach (KeyValuePair<int,int> pair in placeValueMap)
            {
                total += PlaceValueUtility.GetPlaceValueUnits(pair.Value, pair.Key);
            } 
            text.text = total.ToString();
        }
        
        public override void SetPlaceValueLabel(int place, string value)
        {
        }
        
        /// <summary>
        /// Initialized at declaration, so values are accepted before any Unity callback runs.
        /// </summary>
        private Dictionary<int,int> placeValueMap = new Dictionary<int, int>();
    }
}

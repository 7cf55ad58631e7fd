/*
 * Shows the digit of each place in its own text, replacing it with "?" where the value needs
 * regrouping. Place values are stored as they arrive, and a flag defers the redraw to LateUpdate,
 * so several changes in one frame cost a single refresh. The refresh works out carries between
 * neighboring places, writes each text and, in Negative mode, adds a comma after text 3. It also
 * colors the texts and the "?" label from the cube settings.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Installers;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueNumberInterrogationView : PlaceValueNumberView
    {
        [SerializeField] private List<Text> placeValueTexts;
        [SerializeField] private Text placeLabel;

        [Inject] private PlaceValueMode placeValueMode;

        /// <summary>
        /// Latest value per place as received; places double as indices into placeValueTexts.
        /// </summary>
        private Dictionary<int, int> placeValueMap;
        /// <summary>
        /// Carry into each place from the place below, rebuilt on every refresh.
        /// </summary>
        private Dictionary<int, int> placeValueCarryMap;

        private bool refresh;
        
        private void Awake()
        {
            placeValueMap = new Dictionary<int, int>();
            placeValueCarryMap = new Dictionary<int, int>();
        }
        
        /// <summary>
        /// Only records the value and sets the flag; the texts change in LateUpdate.
        /// </summary>
        public override void SetPlaceValue(int place, int value)
        {
            placeValueMap[place] = value;
            
            refresh = true;
        }

        private void LateUpdate()
        {
            if (refresh)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            refresh = false;
            placeValueCarryMap.Clear();
            
            GetMinMax(out var min, out var max);
            // Every place from min to max starts with no carry, so the lookups below never miss.
            for (var k = min; k <= max; k++) placeValueCarryMap[k] = 0;
            
            // Carries run upward: each place below max passes (value + incoming carry) / 10 to the
            // next place. With {0: 12, 1: 3}, place 1 gets a carry of 1.
            for (var k = min; k <= max; k++)
            {
                var i = PlaceValueUtility.GetPow10(k);
                var carry = 0;
                var v = 0;
                if (carry == 0 && k >= min && k < max)
                {
                    placeValueMap.TryGetValue(k, out v);
                    carry = placeValueCarryMap[k];
                    
                    placeValueCarryMap[k + 1] = (v + carry) / 10;
                }
            }

            for (var k = min; k <= max; k++)
            {
                var v = 0;
                placeValueMap.TryGetValue(k, out v);
                var carry = placeValueCarryMap[k];

                // A place shows "?" when it receives a carry or holds more than 9; in the example
                // above, both texts become "?".
                placeValueTexts[k].text = (carry > 0 || v > 9) ? "?" : v.ToString();
            }
            
            if (placeValueMode == PlaceValueMode.Negative)
            {
                // The comma is added on the first refresh, and again whenever max is 3, since the
                // loop above has then rewritten text 3.
                if (mustAddComma || max == 3)
                {
                    mustAddComma = false;
                    placeValueTexts[3].text += ",";
                }
            }
        }

        private void GetMinMax(out int min, out int max)
        {
            // An empty map yields 0 and 0, so a refresh still writes place 0 as "0".
            min = placeValueMap.Count > 0 ? int.MaxValue : 0;
            max = placeValueMap.Count > 0 ? int.MinValue : 0;
            
            foreach (var pair in placeValueMap)
            {
                if (pair.Key < min)
                {
                    min = pair.Key;
                }
                if (pair.Key > max)
                {
                    max = pair.Key;
                }
            }
        }
        
        public override void SetPlaceValueLabel(int place, string value)
        {
            
        }
        
        /// <summary>
        /// Colors one text per cube setting, in place order.
        /// </summary>
        public override void SetUpPlaceValueColors()
        {
            var cubeCount = settings.GetSettings().Count();
            for (int i = 0; i < cubeCount; i++)
            {
                placeValueTexts[i].color = GetColor(i);
            }
        }

        /// <summary>
        /// Builds one "?" per place from 3 down to 0, each wrapped in a rich-text color tag holding
        /// that place's color.
        /// </summary>
        public override void SetUpPlaceValueLabelColors()
        {
            var sb = new StringBuilder();
            for (int i = 3; i >= 0; i--)
            {
                var htmlStringRgb = ColorUtility.ToHtmlStringRGB(GetColor(i));
                sb.Append("<color=#").Append(htmlStringRgb).Append(">").Append("?</color>");
            }
            placeLabel.text = sb.ToString();
        }

        /// <summary>
        /// Cleared by the first refresh that adds the comma in Negative mode.
        /// </summary>
        private bool mustAddComma = true;
    }
}

/*
 * Renders the rail's digits into one rich-text label, one digit per spawner, redrawing whenever
 * the rail reports a value or index change. Leading zeros are greyed, the selected place is
 * highlighted, a count above 9 shows as "?", and a coloured point separates the integer part from
 * any decimal places.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueNumberDisplayer : MonoBehaviour
    {
        [SerializeField] private PlaceValueRail placeValueRail;
        [SerializeField] private Text numberText;

        [SerializeField] private Color selectedColor = Color.green;
        [SerializeField] private Color zeroColor = Color.grey;
        [SerializeField] private Color comaColor = Color.red;

        private void Awake()
        {
            placeValueRail.OnValueChange += OnValueChange;
            placeValueRail.OnIndexChange += OnValueChange;
        }

        private void Start()
        {
            RefreshValue();
        }

        /// <summary>
        /// Adds CubesCount × 10^Pow over all spawners, e.g. 3 at Pow 0 and 2 at Pow 1 give 23; a
        /// spawner holding more than 9 cubes makes it return false with value 0.
        /// </summary>
        private bool NumberIsValid(List<PlaceValueSpawner> _spawners,out double _value)
        {
            bool isValid = true;
            _value = 0;

            for (int i = 0; i < _spawners.Count; i++)
            {
                if(_spawners[i].CubesCount > 9)
                {
                    isValid = false;
                    _value = 0;
                    break;
                }

                _value += _spawners[i].CubesCount * Mathf.Pow(10, _spawners[i].Pow);
            }

            return isValid;
        }

        private void OnValueChange()
        {
            RefreshValue();
        }
        private void OnIndexChange()
        {
        }

        private string GetHexaColor(Color _col)
        {
            // ToHtmlStringRGB drops alpha, so Color.green becomes "<color=#00FF00>"; each opened
            // tag needs a matching </color>.
            return "<color=#" + ColorUtility.ToHtmlStringRGB(_col)+">";
        }

        private void RefreshValue()
        {
            numberText.text = "";

            int precedentPow = 0;
            bool zeroState = true;

            // Integer digits are read from the end of the list backwards and the walk stops at the
            // first negative Pow, so the highest place is expected last.
            for (int i = 0; i < placeValueRail.Spawners.Count; i++)
            {
                int idx = placeValueRail.Spawners.Count - 1 - i;

                if(placeValueRail.Spawners[idx].Pow < 0)
                {
                    break;
                }

                if (placeValueRail.Spawners[idx].Pow < 0)
                    zeroState = true;

                // zeroState stays true only until a nonzero count has been seen, which is what
                // greys the leading zeros.
                if (placeValueRail.Spawners[idx].CubesCount > 0)
                    zeroState = false;



                if (placeValueRail.Spawners[idx].Pow == -1 )
                {
                    if(precedentPow == 0)
                    {
                        numberText.text += zeroState ? GetHexaColor(comaColor) + "." + "</color>" : ".";
                    }
                }
                else if (i % 3 == 0)
                {
                    // A space goes before the 1st, 4th, 7th… digit written, counted from the last
                    // spawner, so the label starts with a space.
                    numberText.text += " ";

                }


                if (idx == placeValueRail.CurrentIdx)
                {
                    numberText.text += GetHexaColor(selectedColor);
                }
                else if(zeroState)
                {
                    numberText.text += GetHexaColor(zeroColor);
                }

                int count = placeValueRail.Spawners[idx].CubesCount;
                numberText.text += count > 9 ? "?" : count.ToString();

                // Closes the tag only when one was opened above, keeping the markup balanced.
                if (idx == placeValueRail.CurrentIdx || zeroState)
                {
                    numberText.text += "</color>";
                }

                precedentPow = placeValueRail.Spawners[idx].Pow;
            }
            if(placeValueRail.NbrDecimal > 0)
            {
                numberText.text += GetHexaColor(comaColor) + "." + "</color>";

                // Each decimal digit is inserted at this same position right after the point, so
                // later list entries end up further left: with Pow -2 listed before Pow -1, the
                // tenths digit lands before the hundredths.
                int decimalStart = numberText.text.Length;

                // Reset so decimal zeros are greyed, in list order, until the first nonzero
                // decimal count.
                zeroState = true;

                for (int i = 0; i < placeValueRail.Spawners.Count; i++)
                {
                    if (placeValueRail.Spawners[i].Pow < 0)
                    {
                        if (placeValueRail.Spawners[i].CubesCount > 0)
                            zeroState = false;

                        int index = i;
                        string digitText = "";

                        if (index == placeValueRail.CurrentIdx)
                        {
                            digitText += GetHexaColor(selectedColor);
                        }
                        else if (zeroState == true)
                        {
                            digitText += GetHexaColor(zeroColor);
                        }
                        int count = placeValueRail.Spawners[i].CubesCount;
                        digitText += count > 9 ? "?" : count.ToString();

                        if (index == placeValueRail.CurrentIdx || zeroState)
                        {
                            digitText += "</color>";
                        }

                        numberText.text = numberText.text.Insert(decimalStart, digitText);
                    }
                }



            }
        }
    }
}

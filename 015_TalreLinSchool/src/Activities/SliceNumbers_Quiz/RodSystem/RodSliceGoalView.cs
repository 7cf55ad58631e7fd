/*
 * Displays the target value written on a rod, either as a fraction view or as text. Show treats
 * any text containing a slash as a fraction and creates the fraction view on first use, reusing it
 * afterwards. Other text is parsed as a number or as a two-operand expression; operands are
 * converted through the unit system when one is given, and the unit is appended. Update keeps the
 * text, and the fraction view when present, counter-rotated against the object's own z rotation.
 */
using TalreLin.School.Core.Tools.Fraction;
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;
using VALROVIA.MathExpression;
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceGoalView : MonoBehaviour
    {
        [Inject] private DiContainer injector;
        [SerializeField] private TextMeshPro text;
        [SerializeField] private SpriteRenderer sprite;
        [SerializeField] private FractionView fractionViewPrefab;
        /// <summary>
        /// Created lazily the first time a fractional goal is shown and null until then, which is
        /// why Show and the rotation code test it before use.
        /// </summary>
        private FractionView fractionView;

        [SerializeField] private bool autoRotate = true;

        public void Show(string goalText, UnitSystem.UnitSystem unitSystem = null, string unit = null)
        {
            var isFraction = goalText.Contains("/");
            if (isFraction)
            {
                fractionView = fractionView == null ? injector.InstantiatePrefabForComponent<FractionView>(fractionViewPrefab, this.transform) : fractionView;
                fractionView.transform.localScale = Vector3.one;
                fractionView.transform.localPosition = Vector3.zero;

                if (unitSystem != null)
                {
                    string[] texts = goalText.Split('/');
                    // Only the numerator is converted to the unit; the denominator is reparsed
                    // unchanged, e.g. "3/4" becomes the converted 3 over 4.
                    goalText = $"{(unitSystem != null ? unitSystem.ConvertValue(float.Parse(texts[0]), unit) : float.Parse(texts[0]))}/{float.Parse(texts[1])}";
                }

                fractionView.SetFraction(goalText, unit);

                if (unitSystem != null)
                {
                    Vector3 t = this.transform.localPosition;
                    // The view is lifted 0.3 when its parent has any z rotation and 0.1 otherwise;
                    // the offset is added to the current local position on each such call.
                    this.transform.localPosition = new Vector3(t.x, t.y + (this.transform.parent.eulerAngles.z != 0 ? 0.3f : 0.1f), t.z);
                }
            }
            else
            {
                float val = 0;
                // A value expression is written with a dot; a value given as a number is formatted
                // in the current culture.
                var isNumeric = float.TryParse(goalText, NumberStyles.Float, CultureInfo.InvariantCulture, out val)
                    || float.TryParse(goalText, out val);

                if (!isNumeric)
                {
                    // A colon is accepted as a division sign and is rendered as a slash later.
                    // Each operator in this list is tried in turn, and text containing none of
                    // them is shown unchanged.
                    var operations = new char[] { '+', '-', '*', ':' };
                    foreach (var o in operations)
                    {
                        if (goalText.Contains(o.ToString()))
                        {
                            // Only the first two split parts are formatted below; e.g. "12+30"
                            // gives operands 12 and 30.
                            var spliteds = goalText.Split(o);
                            var operands = new System.Collections.Generic.List<float>();
                            foreach (var f in spliteds)
                            {
                                var t = float.Parse(f, CultureInfo.InvariantCulture);
                                if (unitSystem != null)
                                {
                                    operands.Add(unitSystem.ConvertValue(t, unit));

                                }
                                else
                                {
                                    operands.Add(t);
                                }
                            }

                            // Short expressions stay on one centred line. E.g. operands 12 and 30
                            // give "1230", four characters, so "12+30" stays inline, while 120 and
                            // 30 put the operator on a second line and right-align the text.
                            bool oneLine = $"{operands[0]}{operands[1]}".Length <= 4;
                            var result = MathExpressionFormatter.Format((oneLine ? $"{operands[0]}{o}{operands[1]}" : $"{operands[0]}\n{o}{operands[1]}").Replace(':', '/'));

                            text.alignment = oneLine ? TextAlignmentOptions.Midline : TextAlignmentOptions.Right;
                            goalText = result;
                        }
                    }
                }
                else
                {
                    if (unitSystem != null)
                    {
                        goalText = unitSystem.ConvertValue(val, unit).ToString();
                    }
                }
                // The unit is appended directly with no space, unlike the gradation labels.
                this.text.text = goalText + (string.IsNullOrEmpty(unit) ? "" : unit);
            }
            // Exactly one of the text and the fraction view is left active, matching the kind of
            // goal just shown.
            this.text.gameObject.SetActive(!isFraction);
            if (fractionView)
            {
                this.fractionView.gameObject.SetActive(isFraction);
            }
        }

        public void Update()
        {
            UpdateTextAutoRotation();
        }

        private void UpdateTextAutoRotation()
        {
            if (autoRotate)
            {
                // Counter-rotates by the object's world z angle plus a fixed further 8 degrees, so
                // the label's tilt stays the same however the rod turns.
                AppUtils.SetZRot(text.gameObject, -this.transform.eulerAngles.z - 8, true);
                if (fractionView)
                {
                    AppUtils.SetZRot(fractionView.gameObject, -this.transform.eulerAngles.z - 8, true);
                }
            }
        }

        public void SetColor(Color color)
        {
            text.color = color;
            this.sprite.color = color;
        }
    }
}

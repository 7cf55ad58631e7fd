/*
 * Decomposed display that shows a number as a sum of colored per-place terms. Start builds a
 * composite format string once from the place settings, highest place first, with one argument
 * slot per place. SetPlaceValue only records a count and marks the view dirty; LateUpdate rebuilds
 * the text at most once per frame by filling those slots. In Negative mode the slots use
 * fixed-point decimal formats based on each place's distance from the top; otherwise they use
 * zero-padded integer formats. The label methods mirror the count view but join the placeholders
 * with plus signs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Installers;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueNumberDecomposedView : PlaceValueNumberView
    {
        private Dictionary<int, int> placeValueMap = new Dictionary<int, int>();
        private Dictionary<int, string> placeValueLabelMap = new Dictionary<int, string>();
        /// <summary>
        /// Composite format built once in InitializeOutput; slot i belongs to the i-th place in
        /// descending order.
        /// </summary>
        private StringBuilder outputBuilder;
        private bool dirty;
        private object[] outputParams;
        private string placeLabelTemplate;
        /// <summary>
        /// Total number of configured places, used in Negative mode to measure each place's
        /// distance from the top.
        /// </summary>
        private int placeNumber;

        [Inject] 
        private PlaceValueMode placeValueMode;
        
        [SerializeField] 
        private Text text;
        [SerializeField] 
        private List<Text> placeLabelTexts;
        [SerializeField] 
        private Text placeLabel;

        /// <summary>
        /// base.Start runs first, so the base setup is done before the settings are read here.
        /// </summary>
        public override void Start() {
            base.Start();
            InitializeOutput();
        }

        private void InitializeOutput()
        {
            outputBuilder = new StringBuilder();
            // One slot per setting. Refresh walks places in the same descending order, so slot i
            // always maps to the same place.
            outputParams = new object[settings.GetSettings().Count()];
            int i = 0;
            placeNumber = settings.GetSettings().Count();
            foreach (PlaceValueEntityManager.Settings.Cube setting in settings.GetSettings().OrderByDescending(s => s.place))
            {
                string hex = ColorUtility.ToHtmlStringRGB(setting.color);
                int place = setting.place;
                int placeValue = place + 1;
                if (placeValueMode == PlaceValueMode.Negative) {
                    // In Negative mode, placeValue counts decimal digits. With 4 places, place 3
                    // gets a plain "{0}" and place 2 gets "{1:0.0}". Place 1 gets "{2:0.00}" and
                    // place 0 gets "{3:0.000}".
                    placeValue = placeNumber - (place + 1);
                    outputBuilder.Append("<color=#").Append(hex).Append(">").Append("{").Append(i);
                    for (int j = 0; j < placeValue; j++) {
                        if (j == 0) {
                            outputBuilder.Append(":0.0");
                        }
                        else
                        {
                            outputBuilder.Append("0");
                        }
                    }
                    outputBuilder.Append("}</color>");
                }
                else
                {
                    // D(place+1) pads the integer to at least place+1 digits. For example, place 2
                    // uses "{i:D3}", so 0 prints as 000 and 300 as 300.
                    outputBuilder.Append("<color=#").Append(hex).Append(">").Append("{").Append(i).Append(":D").Append(placeValue).Append("}</color>");
                }
                // Place 0 comes last in descending order and gets no trailing separator.
                if (place > 0) {
                    outputBuilder.Append(" + ");
                }
                i++;
            }
        }

        public override void SetPlaceValue(int place, int value) {
            placeValueMap[place] = value;
            // Only marks the view dirty, so several updates in one frame produce a single refresh.
            dirty = true;
        }

        private void LateUpdate() {
            if (dirty) {
                dirty = false;
                Refresh();
            }
        }

        private void Refresh() {
            int i = 0;
            foreach (int place in settings.GetSettings().Select(s => s.place).OrderByDescending(s => s)) {
                int count;
                // A place with no recorded count gets 0 from TryGetValue.
                placeValueMap.TryGetValue(place, out count);
                if (placeValueMode == PlaceValueMode.Negative) {
                    // The second argument is place + 1 - placeNumber. With 4 places that gives 0,
                    // -1, -2 and -3 for places 3 down to 0, and the result is kept uncast for the
                    // decimal formats.
                    outputParams[i] = PlaceValueUtility.GetPlaceValueUnits(count, place + 1 - placeNumber);
                }
                else
                {
                    // Cast to int because the D formats apply only to integral values.
                    outputParams[i] = (int)PlaceValueUtility.GetPlaceValueUnits(count, place);
                }
                ++i;
            }
            string format = outputBuilder.ToString();
            // string.Format puts outputParams[i] into slot {i} of the prebuilt format.
            text.text = string.Format(format, outputParams);
        }

        /// <summary>
        /// Finds the smallest and largest recorded place; both are 0 when nothing has been
        /// recorded.
        /// </summary>
        private void GetMinMax(out int min, out int max) {
            min = placeValueMap.Count > 0 ? int.MaxValue : 0;
            max = placeValueMap.Count > 0 ? int.MinValue : 0;
            foreach (KeyValuePair<int, int> entry in placeValueMap) {
                if (entry.Key < min) {
                    min = entry.Key;
                }
                if (entry.Key > max) {
                    max = entry.Key;
                }
            }
        }

        public override void SetPlaceValueLabel(int place, string value) {
            // Captures the template the first time only, so it must already hold the placeholders
            // by then.
            if (string.IsNullOrEmpty(placeLabelTemplate)) {
                placeLabelTemplate = placeLabel.text;
            }
            
            placeValueLabelMap[place] = value;
            string label = placeLabelTemplate;
            foreach(KeyValuePair<int, string> entry in placeValueLabelMap)
            {
                // Every stored label is substituted on each call, starting again from the
                // template.
                label = label.Replace("{" + entry.Key + "}", entry.Value);
            }
            placeLabel.text = label;
            
            if (place < placeLabelTexts.Count) {
                placeLabelTexts[place].text = value;    
            }
        }

        public override void SetUpPlaceValueLabelColors() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Four placeholders, highest place first, with a '+' between them and none after place
            // 0.
            for (int i = 3; i >= 0; i--) {
                string hex = ColorUtility.ToHtmlStringRGB (GetColor(i));
                sb.Append("<color=#").Append(hex).Append(">").Append("{").Append(i).Append("}</color>");
                if (i != 0) {
                    sb.Append("+");
                }
            }
            placeLabel.text = sb.ToString();
        }
    }
}

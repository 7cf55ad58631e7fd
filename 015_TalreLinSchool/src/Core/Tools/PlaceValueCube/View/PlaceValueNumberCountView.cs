/*
 * Count-style number display that writes each place's count into its own Text and fills a colored
 * label line from per-place label strings. SetUpPlaceValueLabelColors writes colored {3}..{0}
 * placeholders into placeLabel. SetPlaceValueLabel captures that text once as its template and
 * substitutes labels into it. Running the color setup after the first label is set leaves the
 * captured template unchanged. Colors and settings come from the PlaceValueNumberView base.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Installers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueNumberCountView : PlaceValueNumberView
    {
        [SerializeField] private List<Text> placeValueTexts;
        [SerializeField] private List<Text> placeLabelTexts;
        [SerializeField] private Text placeLabel;
        
        private Dictionary<int, int> placeValueMap = new Dictionary<int, int>();
        private Dictionary<int, int> placeValueCarryMap = new Dictionary<int, int>();
        private Dictionary<int, string> placeValueLabelMap = new Dictionary<int, string>();
        private string placeLabelTemplate;
        private bool mustAddComma = true;

        [Inject] private PlaceValueMode placeValueMode;

        public override void SetPlaceValue(int place, int value) {
            placeValueMap[place] = value;
            // placeValueTexts is indexed directly by place, so it needs an entry for every place
            // that gets set.
            placeValueTexts[place].text = value.ToString();
            if (placeValueMode == PlaceValueMode.Negative) {
                // Every place-3 update rewrites that text and then re-appends the comma. The very
                // first call, for any place, also appends one, even if place 3 has not been
                // written yet.
                if (place == 3 || mustAddComma) {
                    mustAddComma = false;
                    placeValueTexts[3].text += ",";
                }
            }
        }

        public override void SetPlaceValueLabel(int place, string value) {
            // The template is whatever placeLabel shows the first time a label is set, for example
            // the placeholders from SetUpPlaceValueLabelColors if that ran first.
            if (string.IsNullOrEmpty(placeLabelTemplate)) {
                placeLabelTemplate = placeLabel.text;
            }
            
            placeValueLabelMap[place] = value;
            string label = placeLabelTemplate;
            foreach(KeyValuePair<int, string> entry in placeValueLabelMap)
            {
                // All stored labels are substituted on each call, starting again from the
                // template. For example, template "{1} {0}" with labels 0 = "units" and 1 = "tens"
                // gives "tens units".
                label = label.Replace("{" + entry.Key + "}", entry.Value);
            }
            placeLabel.text = label;
            
            // Places beyond the per-place label list affect only the combined label.
            if (place < placeLabelTexts.Count) {
                placeLabelTexts[place].text = value;    
            }
        }

        public override void SetUpPlaceValueColors() {
            // Colors one Text per configured place, so placeValueTexts needs at least as many
            // entries as there are settings.
            int placeValueCount = settings.GetSettings().Count();
            for (int i = 0; i < placeValueCount; i++) {
                placeValueTexts[i].color = GetColor(i);
            }
        }

        public override void SetUpPlaceValueLabelColors() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Always builds four placeholders, highest place first, each wrapped in that place's
            // color, regardless of how many places are configured.
            for (int i = 3; i >= 0; i--) {
                string hex = ColorUtility.ToHtmlStringRGB (GetColor(i));
                sb.Append("<color=#").Append(hex).Append(">").Append("{").Append(i).Append("}</color>");
            }
            placeLabel.text = sb.ToString();
        }
    }
}

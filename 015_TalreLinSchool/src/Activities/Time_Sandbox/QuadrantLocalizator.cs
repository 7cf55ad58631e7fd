/*
 * Dresses a clock face for the UI culture reported by the injected locale manager. It picks one of
 * three quadrant sprites, writes the twelve outer minute labels and rebuilds the inner ring of
 * words that a RadialLayout arranges. Init must run first, because it caches the outer Text
 * components and the layout that every redraw writes to. After that, changing
 * IsUsingQuarterVariation, or IsNegative under fr-FR only, redraws through UpdateQuadrant;
 * assigning a value equal to the current one does nothing.
 */
using TalreLin.School.Activities.StatSandbox.ExposeProperties;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace TalreLin.School.Activities.Time_Sandbox
{
    public class QuadrantLocalizator : ExposableMonobehaviour
    {
        private enum QuadrantType{ OneWhole, TwoHalfs, FourQuarters }

        [Inject]
        private VALROVIA.Glocalization.LocaleManager localeManager;

        [SerializeField]
        private Sprite QuadrantOneWhole;
        [SerializeField]
        private Sprite QuadrantTwoHalfs;
        [SerializeField]
        private Sprite QuadrantFourQuarters;

        [SerializeField]
        private Image Quadrant;

        [SerializeField]
        private Transform parentOfExternalTextInQuadrant;

        [SerializeField] 
        private RadialLayout radialLayoutOfInternalTextInQuadrant;

        /// <summary>
        /// Filled by Init; slot i labels minute 5 × (i + 1), so slot 0 is the 5-minute mark and
        /// slot 11 the top of the hour, and at least twelve Text components are needed.
        /// </summary>
        private Text[] externalQuadrantTexts;

        private RadialLayout layoutInternal;

        /// <summary>
        /// When true, the quarter marks show words such as quarter or demie instead of digits,
        /// where the culture has them.
        /// </summary>
        bool isUsingQuarterVariation = false;

        /// <summary>
        /// Under fr-FR, true selects the split face that counts past the hour and then toward the
        /// next one; false selects the single face that counts past the hour only.
        /// </summary>
        bool isNegative = false;
        
        [ExposeProperty]
        public bool IsUsingQuarterVariation {
            get {
                return isUsingQuarterVariation;
            }
            set {
                // Redraws only on a real change, and the redraw writes into the cached labels, so
                // the value must not change before Init.
                if(isUsingQuarterVariation != value)
                {
                    isUsingQuarterVariation = value;
                    UpdateQuadrant();
                }
            }
        }
        
        [ExposeProperty]
        public bool IsNegative {
            get
            {
                // Outside fr-FR, or with no locale manager, this always reports true, whatever was
                // last assigned.
                if(localeManager != null && localeManager.CurrentLocaleUI.CultureInfo.Name == "fr-FR")
                    return isNegative;
                return true;
            }
            set
            {
                // Only fr-FR stores the value; elsewhere false is dropped silently and true only
                // logs an error, leaving state untouched.
                if (localeManager != null && localeManager.CurrentLocaleUI.CultureInfo.Name == "fr-FR")
                {
                    if(isNegative != value)
                    {
                        isNegative = value;
                        UpdateQuadrant();
                    }
                }
                else if (value == true)
                    Debug.LogError("Positive/Negative way of saying time only supported in FR");
            }
        }

        public void Init()
        {
            externalQuadrantTexts = parentOfExternalTextInQuadrant.GetComponentsInChildren<Text>();
            // The inner Update methods edit this component's transform children.
            layoutInternal = radialLayoutOfInternalTextInQuadrant.GetComponent<RadialLayout>();
            
            UpdateQuadrant();
        }

        void UpdateQuadrant()
        {
            // Cultures are matched by exact name; any other name leaves the sprite and every label
            // as they were.
            string language = localeManager.CurrentLocaleUI.CultureInfo.Name;

            switch(language)
            {
                case "en-US":
                    Quadrant.sprite = QuadrantTwoHalfs;
                    // The 45 mark repeats the 15 label because the second half is read as minutes
                    // to the next hour; the top slot stays empty.
                    UpdateExternalQuadrantTwoHalfs( isUsingQuarterVariation ? "quarter" : "15", "half",  isUsingQuarterVariation ? "quarter" : "15", "" );
                    UpdateInternalQuadrantTwoHalfs("past", "to");
                    break;

                case "fr-FR":
                    if(IsNegative) {
                        Quadrant.sprite = QuadrantTwoHalfs;
                        UpdateExternalQuadrantTwoHalfs(isUsingQuarterVariation ? "quart" : "15", isUsingQuarterVariation ? "demie" : "30", isUsingQuarterVariation ? "le\nquart" : "15", "");
                        UpdateInternalQuadrantTwoHalfs("et", "moins");
                    } else {
                        Quadrant.sprite = QuadrantOneWhole;
                        // The single face counts past the hour all the way round, so 45 stays
                        // numeric and only et fills the inner ring.
                        UpdateExternalQuadrantOneWhole(isUsingQuarterVariation ? "quart" : "15", isUsingQuarterVariation ? "demie" : "30", "45", "");
                        UpdateInternalQuadrantOneWhole("et");
                    }
                    break;

                case "nn-NO":
                case "nb-NO":
                    // Both Norwegian cultures share the four-quarter face, whose inner words
                    // alternate over and på.
                    Quadrant.sprite = QuadrantFourQuarters;
                    UpdateExternalQuadrantFourQuarts(isUsingQuarterVariation ? "kvart" : "15",  "halv",  isUsingQuarterVariation ? "kvart" : "15", "");
                    UpdateInternalQuadrantFourQuarts("over", "på", "over", "på");
                    break;
                    
                case "fi-FI":
                    Quadrant.sprite = QuadrantTwoHalfs;
                    // Finnish puts tasan at the top mark and uses a different quarter word on each
                    // side of the face.
                    UpdateExternalQuadrantTwoHalfs(isUsingQuarterVariation ? "vartin" : "15", "puoli",  isUsingQuarterVariation ? "varttia" : "15", "tasan");
                    UpdateInternalQuadrantTwoHalfs("yli", "vaille");
                    break;
            }
        }

        /// <summary>
        /// Every slot shows its own minute count from 5 upward, and the caller supplies the four
        /// quarter-mark labels.
        /// </summary>
        void UpdateExternalQuadrantOneWhole(string minute15, string minute30, string minute45, string minute60)
        {
            externalQuadrantTexts[0].text =   "5";
            externalQuadrantTexts[1].text =  "10";
            externalQuadrantTexts[2].text =  minute15;
            externalQuadrantTexts[3].text =  "20";
            externalQuadrantTexts[4].text =  "25";
            externalQuadrantTexts[5].text =  minute30;
            externalQuadrantTexts[6].text =  "35";
            externalQuadrantTexts[7].text =  "40";
            externalQuadrantTexts[8].text =  minute45;
            externalQuadrantTexts[9].text =  "50";
            externalQuadrantTexts[10].text = "55";
            externalQuadrantTexts[11].text = minute60;
        }

        /// <summary>
        /// Second-half slots mirror the first so they count minutes left until the hour: slot 7,
        /// the 40-minute mark, shows 20 and slot 10 shows 5.
        /// </summary>
        void UpdateExternalQuadrantTwoHalfs(string minute15, string minute30, string minute45, string minute60)
        {
            externalQuadrantTexts[0].text =   externalQuadrantTexts[10].text = "5";
            externalQuadrantTexts[1].text =   externalQuadrantTexts[9].text  = "10";
            externalQuadrantTexts[2].text =   minute15;
            externalQuadrantTexts[3].text =   externalQuadrantTexts[7].text  = "20";
            externalQuadrantTexts[4].text =   externalQuadrantTexts[6].text  = "25";
            externalQuadrantTexts[5].text =   minute30;
            externalQuadrantTexts[8].text =   minute45;
            externalQuadrantTexts[11].text =  minute60;
        }

        /// <summary>
        /// Each quarter counts from its nearest quarter mark: slot 4 (25 minutes) shows 5 before
        /// the half, slot 6 (35 minutes) shows 5 after it.
        /// </summary>
        void UpdateExternalQuadrantFourQuarts(string minute15, string minute30, string minute45, string minute60)
        {
            externalQuadrantTexts[0].text =  externalQuadrantTexts[4].text = externalQuadrantTexts[6].text =   externalQuadrantTexts[10].text = "5";
            externalQuadrantTexts[1].text =  externalQuadrantTexts[3].text = externalQuadrantTexts[7].text =   externalQuadrantTexts[9].text  = "10";
            externalQuadrantTexts[2].text =  minute15;
            externalQuadrantTexts[5].text =  minute30;
            externalQuadrantTexts[8].text =  minute45;
            externalQuadrantTexts[11].text = minute60;
        }

        void UpdateInternalQuadrantOneWhole(string whole)
        {
            layoutInternal.StartAngle = 270;

            Transform trans = layoutInternal.transform;
            // Only child 0 is used afterwards: it is moved to the layout origin and given the
            // single word.
            trans.DestroyChildren(1);
            trans.GetChild(0).localPosition = Vector3.zero;
            trans.GetChild(0).GetComponent<Text>().text = whole;
        }

        void UpdateInternalQuadrantTwoHalfs(string firstHalf, string secondHalf)
        {
            layoutInternal.StartAngle = 45;

            Transform trans = layoutInternal.transform;
            int childCount = trans.childCount;
            // The loop is bounded by the count read before trimming and clones child 0 for each
            // missing slot, so a ring left with one word by the single face grows back to four.
            trans.DestroyChildren(4);
            for(int i = childCount; i < 4; i++)
            {
                Instantiate(trans.GetChild(0).gameObject, trans);
            }

            trans.GetChild(0).GetComponent<Text>().text = firstHalf;
            // Children 1 and 2 get a single space, so only the first and last positions show words
            // while all four keep their place in the layout.
            trans.GetChild(1).GetComponent<Text>().text = " ";
            trans.GetChild(2).GetComponent<Text>().text = " ";
            trans.GetChild(3).GetComponent<Text>().text = secondHalf;
        }

        void UpdateInternalQuadrantFourQuarts(string firstQuart, string secondQuart, string thirdQuart, string fourthQuart)
        {
            layoutInternal.StartAngle = 45;

            Transform trans = layoutInternal.transform;
            int childCount = trans.childCount;
            trans.DestroyChildren(4);
            for(int i = childCount; i < 4; i++)
            {
                Instantiate(trans.GetChild(0).gameObject, trans);
            }

            trans.GetChild(0).GetComponent<Text>().text = firstQuart;
            trans.GetChild(1).GetComponent<Text>().text = secondQuart;
            trans.GetChild(2).GetComponent<Text>().text = thirdQuart;
            trans.GetChild(3).GetComponent<Text>().text = fourthQuart;
        }
    }
}

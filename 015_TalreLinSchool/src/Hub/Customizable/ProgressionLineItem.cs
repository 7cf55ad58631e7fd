/*
 * One chapter entry on the progression line: an icon button plus a big and a small label, image
 * and slider. Only one of the two sets is shown, depending on whether the text has a line break.
 * The setters write both sets so either one can be displayed. Locked dims the icon and recolors
 * both images, and IsCurrentSliderActive reads whichever set is visible. Clicking logs an
 * analytics event; the listener added in Awake is removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Hub.Customizable {
    public class ProgressionLineItem : MonoBehaviour {

        /// <summary>
        /// Holds the background color used while locked; it is injected when bound, otherwise the
        /// serialized value is kept.
        /// </summary>
        [Serializable]
        public class Settings {
            public Color unactiveColor = Color.white;
        }

        /// <summary>
        /// Must end up non-null, because the Locked setter reads it when locking.
        /// </summary>
        [SerializeField, InjectOptional] private Settings settings;

        [Inject] private TalreLin.Analytics.IAnalytics analytics;

        #region UnityReferences

        [SerializeField] private Image icon;
        [SerializeField] private Button button;
        [SerializeField] private Image bigImage, smallImage;
        [SerializeField] private Slider bigSlider, smallSlider;
        [SerializeField] private Text bigText, smallText ;

        #endregion
        
        /// <summary>
        /// Read from the small image in Awake, before any locking, and put back on both images when
        /// unlocked.
        /// </summary>
        private Color originalColor;

        public void Awake() {
            originalColor = SmallParcours.color;
            button.onClick.AddListener(OnProgressionLineItemSelection);
        }


        #region getter / setter

        public Image Icon {
            get {
                return icon;
            }
        }
        
        public Button ButtonComp {
            get {
                return button;
            }
        }
        
        public Image BigParcours {
            get {
                return bigImage;
            }
        }
        
        public Slider BigParcoursSlider {
            get {
                return bigSlider;
            }
        }
        
        public Text BigParcoursText {
            get {
                return bigText;
            }
        }
        
        public Image SmallParcours {
            get {
                return smallImage;
            }
        }
        
        public Slider SmallParcoursSlider {
            get {
                return smallSlider;
            }
        }
        
        public Text SmallParcoursText {
            get {
                return smallText;
            }
        }

        public string Text {
            set {
                BigParcoursText.text = value;
                SmallParcoursText.text = value;
                // "Chapter\nOne" shows the big set; a single line shows the small set.
                bool multipleSentence = value.Contains("\n");
                
                BigParcours.gameObject.SetActive(multipleSentence);
                SmallParcours.gameObject.SetActive(!multipleSentence);
            }
        }

        public bool Locked {
            set {
                // Locking hides both sliders, sets the icon alpha to 0.33 and paints both images
                // with unactiveColor; unlocking reverses each step.
                if(value){
                    BigParcoursSlider.gameObject.SetActive(false);
                    SmallParcoursSlider.gameObject.SetActive(false);
                    
                    var color = Icon.color;
                    color.a = .33f;
                    Icon.color = color;
                    
                    BigParcours.color = settings.unactiveColor;
                    SmallParcours.color = settings.unactiveColor;
                }else {
                    BigParcoursSlider.gameObject.SetActive(true);
                    SmallParcoursSlider.gameObject.SetActive(true);
                    
                    var color = Icon.color;
                    color.a = 1;
                    Icon.color = color;
                    BigParcours.color = originalColor;
                    SmallParcours.color = originalColor;
                }
            }
        }
        
        /// <summary>
        /// Locked shows and hides both sliders together, so this reports the lock state whichever
        /// set is visible. ProgressionLineLinker uses it to choose the click callback.
        /// </summary>
        public bool IsCurrentSliderActive {
            get {
                if(BigParcours.gameObject.activeSelf){
                    return BigParcoursSlider.gameObject.activeSelf;
                }
                return SmallParcoursSlider.gameObject.activeSelf;
            }
        }
        
        /// <summary>
        /// ProgressionLineLinker passes the completed fraction, for example 0.75 for 3 of 4
        /// activities.
        /// </summary>
        public float SlidersValue {
            set {
                BigParcoursSlider.value = value;
                SmallParcoursSlider.value = value;
            }
        }

        public void SetAsLast(Sprite sprite, float scaleSprite) {
            // The icon size is fixed at 120 by 120 and the item scale is set uniformly on x and y.
            this.Icon.rectTransform.sizeDelta = new Vector2(120, 120);
            this.Icon.sprite = sprite;
            this.transform.localScale = new Vector2(scaleSprite, scaleSprite);
        }
        #endregion

        #region methods
        #region analytics

        private void OnProgressionLineItemSelection() {
            // The event name and both keys are fixed strings, so every item logs the same event.
            analytics.LogEvent("Navigate Menu", new System.Collections.Generic.Dictionary<string, object>(){
                {"element_name", "ProgressionLineItem"},
                {"element_scene_name", "HubProgression"}
            });
        }
        #endregion
        #endregion

        #region Unity Callbacks
        void OnDestroy() {
            button.onClick.RemoveListener(OnProgressionLineItemSelection);
        }
        #endregion
    }
}

/*
 * Holds references to the UI parts of a card prefab and offers write-only setters that put an
 * icon, texts and a star count on them. Callers such as the view instantiators set these after
 * they create a card. Only the icon image can be read back, and the star count is read from which
 * star objects are active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace  TalreLin.School.Hub.ScreenCreation
{
    public class CardConfigurator : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Text description;
        [SerializeField] private Text name;
        [SerializeField] private Text overlay;

        [SerializeField] private List<GameObject> starSlots;
        [SerializeField] private List<GameObject> stars;

        public Sprite Icon
        {
            set
            {
                icon.sprite = value;
            }
        }
        public string Description
        {
            set { description.text = value; }
        }
        public string Name
        {
            set { name.text = value; }
        }
        public string OverlayText
        {
            set { overlay.text = value; }
        }

        public Image IconImage {
            get {
                return icon;
            }
        }
        
        public int Stars
        {
            // Counts the stars that are active in the hierarchy, so this reads zero whenever the
            // card itself is inactive.
            get { return stars.Count(s => s.gameObject.activeInHierarchy); }
            set
            {
                for (int i = 0, c = stars.Count; i <c; i++)
                {
                    // Star i is shown only when i < value. With three stars, value 2 shows stars 0
                    // and 1 and hides star 2, and value 0 hides every star.
                    stars[i].gameObject.SetActive(value>=0 && i <= value -1 );
                }
                for (int i = 0, c = starSlots.Count; i <c; i++)
                {
                    // Slots stay visible for 0 and above, so 0 shows empty slots while a negative
                    // value hides the whole star row.
                    starSlots[i].gameObject.SetActive(value>=0);
                }
            }
        }
    }
}

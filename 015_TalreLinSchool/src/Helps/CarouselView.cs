/*
 * Shows one window from a list at a time and steps through them with next and previous buttons.
 * Start fills the list from root's children when none was assigned, wires both buttons, then
 * selects index 0. The Selected setter clamps the index, turns on only the matching window and
 * disables whichever button would step past an end. With exactly one window both buttons are
 * hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace TalreLin.School.Helps {
    public class CarouselView : MonoBehaviour {
        #region Unity Fields
        [SerializeField] private Button next;
        [SerializeField] private Button previous;
        [SerializeField] private List<GameObject> windows;
        [SerializeField] private GameObject root;
        #endregion

        private int selected;

        public int Selected {
            get {
                return this.selected;
            }
            private set {
                // With no windows the setter returns early, leaving selected and both buttons as
                // they were.
                if (this.windows == null || this.windows.Count == 0) {
                    return;
                }
                
                // Clamps into range: with 4 windows, 7 becomes 3 and -2 becomes 0, so pressing
                // Next on the last window keeps index 3.
                if (value <= 0) {
                    selected = 0;
                }
                else if (value >= this.windows.Count - 1) {
                    selected = this.windows.Count - 1;
                }
                else {
                    selected = value;
                }

                for (int i = 0; i < windows.Count; i++) {
                    this.windows[i].SetActive(i == selected);
                }

                // On index 3 of 4 windows next is disabled; on index 0 previous is disabled.
                this.next.interactable = (selected < this.windows.Count - 1);
                this.previous.interactable = (selected > 0);
            }
        }

        private void Start() {
            // The root's children are read only when the serialized list is null or empty, so an
            // assigned list wins.
            if (this.windows == null ||  this.windows.Count == 0) {
                if (this.root != null) {
                    this.windows = this.root.GetChilds();
                }
            }

            next.onClick.AddListener(Next);
            previous.onClick.AddListener(Previous);
            // Must come after windows is filled, because the setter also sets which windows are
            // active and whether each button can be pressed.
            Selected = 0;

            if (windows.Count == 1) {
                next.gameObject.SetActive(false);
                previous.gameObject.SetActive(false);
            }
        }

        public void Previous() {
            MoveCarousel(-1);
        }

        public void Next() {
            MoveCarousel(1);
        }

        /// <summary>
        /// Goes through the Selected setter, so the same clamping and button updates apply to
        /// relative moves.
        /// </summary>
        private void MoveCarousel(int offset) {
            Selected += offset;
        }
    }
}

/*
 * Shows one level tile with a label, a completion star and a lock, and reports clicks on unlocked
 * tiles through Selected. Each inspector field has an "Old" twin. Update compares the two and
 * reapplies the visuals when an inspector edit makes them differ. Each Set method writes both the
 * field and its twin, so Update does not apply the same change a second time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Game.Level.View {
    public class LevelView : MonoBehaviour {
        public Action<LevelView> Selected;

        [HeaderAttribute("Dependencies")]
        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private Text text;

        [SerializeField]
        private Transform notCapturedStar;

        [SerializeField]
        private Transform capturedStar;

        [SerializeField]
        private Transform locker;

        [SerializeField]
        private Button button;

        [HeaderAttribute("Parameters")]
        [SerializeField]
        private string label;

        [SerializeField]
        private bool complete;

        [SerializeField]
        private bool locked;

        /// <summary>
        /// Last applied values that Update compares against. They start at their defaults, so the
        /// first Update applies any label set in the inspector.
        /// </summary>
        private string labelOld;

        private bool completeOld;

        private bool lockedOld;

        public RectTransform Content => content;

        private void Start() {
            SetListeners();
            SetLocked(locked);
            SetComplete(complete);
        }

        private void SetListeners() {
            button.onClick.AddListener(OnClicked);
        }

        private void OnClicked() {
            // Locked tiles never raise Selected, even though SetLocked also makes the button
            // non-interactable.
            if (locked == false && Selected != null) {
                Selected(this);
            }
        }

        private void Update() {
            UpdateLabel();
            UpdateComplete();
            UpdateLocked();
        }

        private void UpdateLabel() {
            if (labelOld != label) {
                SetLabel(label);
            }
        }

        private void UpdateComplete() {
            if (complete != completeOld) {
                SetComplete(complete);
            }
        }

        private void UpdateLocked() {
            if (locked != lockedOld) {
                SetLocked(locked);
            }
        }

        public void SetLabel(string label) {
            this.label = label;
            this.labelOld = label;
            text.text = label;
        }

        public string GetLabel() {
            return label;
        }

        public void SetComplete(bool complete) {
            // Exactly one of the two stars is visible at a time.
            notCapturedStar.gameObject.SetActive(complete == false);
            capturedStar.gameObject.SetActive(complete);

            this.complete = complete;
            this.completeOld = complete;
        }

        public bool GetComplete() {
            return complete;
        }

        public void SetLocked(bool locked) {
            locker.gameObject.SetActive(locked);
            // Hides the object that contains the captured star, so a locked tile shows the locker
            // in place of any star.
            capturedStar.transform.parent.gameObject.SetActive(locked == false);
            button.interactable = locked == false;

            this.locked = locked;
            this.lockedOld = locked;
        }

        public bool GetLocked() {
            return locked;
        }

        /// <summary>
        /// The fields and their twins change at once, so GetComplete returns the new value and
        /// Update does not interfere. The visuals follow one frame later.
        /// </summary>
        public IEnumerator SetCompleteAnimated(bool complete) {
            this.complete = complete;
            this.completeOld = complete;

            yield return null;

            SetComplete(complete);
        }

        /// <summary>
        /// Same pattern as SetCompleteAnimated: the lock state is readable right away and is shown
        /// one frame later.
        /// </summary>
        public IEnumerator SetLockedAnimated(bool locked) {
            this.locked = locked;
            this.lockedOld = locked;

            yield return null;

            SetLocked(locked);
        }
    }
}

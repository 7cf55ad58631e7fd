/*
 * Lays out and shows a row of number-recognition boxes. Awake hides every box, subscribes to its
 * validation and passes it the camera, and a validation in any box raises onValueChanged. Showing
 * activates the first DisplayBoxCount box containers, resizes the row to fit them, then reveals
 * the boxes one at a time. Hiding turns off the active boxes without animation. Changing
 * DisplayBoxCount while the row is visible runs the show again.
 */
using TalreLin.NumberRecognitionBox;
using System;
using System.Collections;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.NumericalInput.Write
{
    public class NumericalWriteInputContent : ViewHandler
    {
        /// <summary>
        /// Raised with no arguments when any box validates a number, so listeners read the boxes
        /// themselves.
        /// </summary>
        public Action onValueChanged;

        [SerializeField]
        private Camera targetCamera;
        [SerializeField]
        protected int displayBoxCount = 2;
        [SerializeField]
        private float maxWidth = 700f;
        [SerializeField]
        private float boxWidth = 190f;
        [SerializeField]
        private float boxSpacing = 20f;

        [SerializeField]
        protected NumberRecognitionBox.NumberRecognitionBox[] boxes;
        public int DisplayBoxCount
        {
            get
            {
                return this.displayBoxCount;
            }
            set
            {
                // Clamped to 1..boxes.Length, so with 4 boxes a request for 6 gives 4 and a
                // request for 0 gives 1.
                this.displayBoxCount = Mathf.Clamp(value, 1, boxes.Length);
                if (this.isVisible)
                {
                    // Runs the show again so that the containers, the width and the boxes match
                    // the new count.
                    StartCoroutine(this.SetVisibleAnimation(isVisible));
                }
            }
        }
        public NumberRecognitionBox.NumberRecognitionBox[] Boxes => this.boxes;

        private RectTransform rectTransform;
        private bool isVisible = false;

        private void Awake()
        {
            foreach (NumberRecognitionBox.NumberRecognitionBox box in boxes)
            {
                box.SetVisible(false, false);
                box.onValidated += BoxValidated;
                if (targetCamera != null) box.SetTargetCamera(targetCamera);
            }
            this.rectTransform = GetComponent<RectTransform>();
        }

        private void OnDestroy()
        {
            foreach (NumberRecognitionBox.NumberRecognitionBox box in boxes)
            {
                box.onValidated -= BoxValidated;
            }
        }

        private void BoxValidated(int number)
        {
            if (onValueChanged != null) onValueChanged();
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            yield return null;

            this.isVisible = visible;

            if (visible)
            {
                yield return StartCoroutine(this.ShowCoroutine());
            }
            else
            {
                yield return StartCoroutine(this.HideCoroutine());
            }
        }

        private IEnumerator ShowCoroutine()
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                // Containers past the count are deactivated, which also hides the boxes inside
                // them.
                boxes[i].transform.parent.gameObject.SetActive(i < this.displayBoxCount);
            }

            // Each box takes its width plus spacing. For example, 2 boxes give (190+20)*2 = 420,
            // and 4 boxes give 840, which is clamped to 700. The row is never narrower than one
            // box.
            float newWidth = (boxWidth + boxSpacing) * this.displayBoxCount;
            newWidth = Mathf.Clamp(newWidth, boxWidth, this.maxWidth);
            this.rectTransform.sizeDelta = new Vector2(newWidth, this.rectTransform.sizeDelta.y);

            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < boxes.Length; i++)
            {
                NumberRecognitionBox.NumberRecognitionBox box = boxes[i];
                bool boxVisible = i < this.displayBoxCount;
                // Only boxes whose active state differs from the wanted one are toggled, each
                // followed by a 0.1 s pause, which staggers the reveal.
                if (box.gameObject.activeSelf != boxVisible)
                {
                    box.SetVisible(boxVisible, true);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        private IEnumerator HideCoroutine()
        {
            yield return null;

            foreach (var box in boxes)
            {
                if (box.gameObject.activeSelf)
                {
                    box.SetVisible(false, false);
                }
            }
        }

        public void Clear()
        {
            foreach (NumberRecognitionBox.NumberRecognitionBox box in this.boxes)
            {
                box.Clear();
            }
        }
    }
}

/*
 * Wraps a UI Text with an animator so that a text change lands in the middle of an animation.
 * AnimateText fires the bump trigger and waits until ReadyToChange sets the ready flag, then swaps
 * in the new text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.AlphaNumber2_Quiz {
    public class AlphaNumberTextDisplay : MonoBehaviour {
        public string Text {
            get => text.text;
            set => text.text = value;
        }
#pragma warning disable 0649
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private Text text;
#pragma warning restore 0649

        bool ready;


        /// <summary>
        /// Until this is called after a bump, the pending text is never applied.
        /// </summary>
        public void ReadyToChange() {
            ready = true;
        }

        public void AnimateText(string text) {
            StartCoroutine(AnimateTextCoroutine(text));
        }

        private IEnumerator AnimateTextCoroutine(string value) {
            // The flag is cleared first so a ReadyToChange from an earlier bump can't release this
            // one.
            ready = false;
            animator.SetTrigger("bump");
            yield return new WaitWhile(() => !ready);
            text.text = value;
        }
    }
}

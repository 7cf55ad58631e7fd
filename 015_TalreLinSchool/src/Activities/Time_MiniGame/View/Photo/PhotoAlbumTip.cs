/*
 * Shows or hides a tip panel by driving the Animator bool "Open", and sets the tip's text when it
 * opens. The serialized open flag can also be changed from the inspector, and Update compares it
 * with openOld to send only changes to the Animator. The delayed overloads run a coroutine that
 * waits and then calls the immediate overload; each first stops any running coroutine on this
 * behaviour, so the latest delayed open or close replaces an earlier one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
    public class PhotoAlbumTip : MonoBehaviour
    {
        #region Serialized fields
        [SerializeField] private Text text;
        [SerializeField] private Animator animator;
        [SerializeField] private Image picture;
        [SerializeField] private bool open;
        #endregion

        #region Private fields
        /// <summary>
        /// Last value sent to the Animator, so Update calls SetBool only when open changes.
        /// </summary>
        private bool openOld;
        #endregion

        private void Start()
        {
            animator.SetBool("Open", open);
        }

        private void Update()
        {
            if (open != openOld)
            {
                animator.SetBool("Open", open);
                openOld = open;
            }
        }

        public void Open(string text)
        {
            this.text.text = text;
            open = true;
            // Kept equal to open so the next Update does not send the same value again.
            openOld = open;
            animator.SetBool("Open", true);
        }

        public void Open(string text, float delay)
        {
            // The text changes at once even though the panel opens only after the delay; the
            // coroutine later sets the same text again through Open.
            this.text.text = text;
            StopAllCoroutines();
            StartCoroutine(OpenAnimated(text, delay));
        }

        public void Close()
        {
            open = false;
            openOld = open;
            animator.SetBool("Open", false);
        }

        public void Close(float delay)
        { 
            StopAllCoroutines();
            StartCoroutine(CloseAnimated(delay));
        }

        private IEnumerator OpenAnimated(string text, float delay)
        {
            yield return new WaitForSeconds(delay);
            Open(text);
        }

        private IEnumerator CloseAnimated(float delay)
        {
            yield return new WaitForSeconds(delay);
            Close();
        }

        public bool IsOpen()
        {
            return open;
        }
    }
}

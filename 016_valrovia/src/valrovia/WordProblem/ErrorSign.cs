/*
 * Shows or hides an animated error sign, playing a sound when it appears. The isShowing flag makes
 * both calls idempotent, so the "show" or "hide" trigger fires only on a real state change and the
 * sound plays once per appearance.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(Animator))]
    public class ErrorSign : MonoBehaviour
    {
        private Animator animator;
        private bool isShowing;

        private AudioSource audioSource;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            audioSource = GetComponent<AudioSource>();
        }

        public void Show()
        {
            if (isShowing)
                return;

            isShowing = true;
            animator.SetTrigger("show");

            audioSource.Play();
        }

        public void Hide()
        {
            if (!isShowing)
                return;

            isShowing = false;
            animator.SetTrigger("hide");
        }
    }
}

/*
 * Drives an Animator's visible bool for a view: instantly at initialization, and on each change it
 * waits until the new state's length has passed.
 */
using System.Collections;
using UnityEngine;

namespace valrovia.ViewSystem {
    [RequireComponent(typeof(View), typeof(Animator))]
    public class ViewAnimator : ViewHandler, IViewInitializer {
        [SerializeField]
        private Animator animator;
        public Animator Animator { get { return animator; } }

        public void Initialize(bool visible) {
            animator.SetBool("visible", visible);
        }

        public override IEnumerator SetVisibleAnimation(bool visible) {
            animator.SetBool("visible", visible);
            // Waiting a frame lets the animator enter the new state before its length is read.
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        }

    }
}

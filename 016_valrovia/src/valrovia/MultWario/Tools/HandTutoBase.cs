using UnityEngine;

namespace VALROVIA.MultWario.Tools
{
    /// <summary>
    /// A tutorial hand: its animator and mover, and the coroutine that loops the gesture until StopTuto.
    /// </summary>
    public class HandTutoBase : MonoBehaviour
    {
        protected Animator myAnimator;
        protected SmoothMoveToTarget smoothMoveToTarget;
        protected Coroutine tutoCoroutine;

        void Awake()
        {
            smoothMoveToTarget = GetComponent<SmoothMoveToTarget>();
            myAnimator = GetComponent<Animator>();
        }

        public bool IsTutoRunning()
        {
            return tutoCoroutine != null;
        }

        /// <summary>Stops the loop and sends the hand back to idle.</summary>
        public void StopTuto()
        {
            if (tutoCoroutine != null)
                StopCoroutine(tutoCoroutine);
            tutoCoroutine = null;
            myAnimator.SetTrigger("idle");
        }
    }
}

/*
 * Runs a pointing-hand tutorial: after 4 seconds it repeatedly shows the hand beside the target,
 * glides it on, plays a click, glides it away and idles for 2 seconds.
 */
using VALROVIA.MultWario.Tools;
using System.Collections;
using UnityEngine;

namespace VALROVIA.MultWario.SuperPolice
{
    public class SuperPolice_Tuto : HandTutoBase
    {
        private Transform target;
        private void Awake()
        {
            smoothMoveToTarget = GetComponent<SmoothMoveToTarget>();
            myAnimator = GetComponent<Animator>();
        }

        public void StartTuto(Transform _target)
        {
            target = _target;
            // The loop never exits, so it keeps running until the handle kept in tutoCoroutine is
            // stopped.
            tutoCoroutine = StartCoroutine(TutoCorou());
        }

        IEnumerator TutoCorou()
        {
            yield return new WaitForSeconds(4);
            while (true)
            {
                // The target's position is read again each cycle, so a moving target is followed;
                // one cycle lasts 3.3 seconds.
                transform.position = new Vector2(target.position.x - 1.5f, target.position.y - .5f);
                myAnimator.SetTrigger("show");
                yield return new WaitForSeconds(.1f);

                smoothMoveToTarget.SetupTarget(target);
                yield return new WaitForSeconds(.5f);

                myAnimator.SetTrigger("click");
                yield return new WaitForSeconds(.6f);

                smoothMoveToTarget.SetupTarget(new Vector2(target.position.x + 1.5f, target.position.y + .5f));
                yield return new WaitForSeconds(.1f);
                myAnimator.SetTrigger("idle");
                yield return new WaitForSeconds(2);

            }
        }
    }
}

/*
 * A medal that plays its "init" trigger and particles, then after 0.7 seconds triggers "move" and
 * passes TargetMedal to SmoothMoveToTarget. When the move finishes, it stops the particles, hides
 * its image and destroys itself one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.MultWario.Tools;

namespace VALROVIA.MultWario.SuperPolice
{
	public class SuperPolice_Medal : SmoothMoveToTarget
	{
		Animator myAnimator;

		[SerializeField]
		Transform TargetMedal;
        [SerializeField]
        ParticleSystem fxMedal;

        private void Awake()
        {
            myAnimator = GetComponent<Animator>();
        }

        public void Init()
		{
            myAnimator.SetTrigger("init");
            StartCoroutine(MoveToTargetCoroutine());
		}

        IEnumerator MoveToTargetCoroutine()
        {
            yield return new WaitForSeconds(0.1f);
            fxMedal.Play();
            yield return new WaitForSeconds(0.6f);
            myAnimator.SetTrigger("move");

            SetupTarget(TargetMedal);
			// This handler is added only after the waits, so it is added after any handler the
			// caller attached right after Init.
			onMoveFinishedAction += delegate {
                DestroyObject();
			};
        }
        
        void DestroyObject()
        {
            fxMedal.Stop();
            GetComponentInChildren<UnityEngine.UI.Image>().enabled = false;
            Destroy(gameObject, 1f);
        }
	}
}

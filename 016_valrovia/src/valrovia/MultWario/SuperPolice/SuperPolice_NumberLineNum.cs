using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.MultWario.SuperPolice
{
	public class SuperPolice_NumberLineNum : MonoBehaviour
	{
		float scaleSpeed = 4f; // speed of animation to scale this gameobject
		float moveSpeed = 800; // speed of animation to move this gameobject
		Animator myAnimator;
		RectTransform myRectTransform;
		Vector3? targetPos;
		Vector2? targetScale;

		ParticleSystem myFx;
		UnityEngine.UI.Text text_number;
		int myNumber;

        private void Awake()
        {
			myRectTransform = GetComponent<RectTransform>();
            myFx = transform.GetComponentInChildren<ParticleSystem>();
			text_number = GetComponentInChildren<UnityEngine.UI.Text>();
			myAnimator = GetComponent<Animator>();
        }

		/// <summary>
        /// Show or hide number text
		/// </summary>
        /// <param name="num">= null, hide text, != null show text, with the num given. Animator "idle" is played</param>
		public void SetNumberTextNumber(int? num = null)
		{
			// A null number hides the text but keeps the last stored number, so GetNumber still
			// returns it.
			if (num == null)
			{
				myAnimator.SetBool("is_hide", true);
                PlayAnimation("hide");
				return;
			}

			myAnimator.SetBool("is_hide", false);
            PlayAnimation("idle");
			this.myNumber = num.Value;
            text_number.text = myNumber.ToString();
		}

        /// <summary>
        /// Gets the number of this gameobject
        /// </summary>
        /// <returns>This gameobject number</returns>
		public int GetNumber()
		{
            return myNumber;
		}

		public void InitPosition(Vector2 pos)
		{
			targetPos = null;
            myRectTransform.anchoredPosition = pos;
		}

		private void FixedUpdate()
		{
			// move
			if (targetPos != null)
			{
				// Snaps to done within 1 unit so MoveTowards does not spin forever on float error;
				// scale uses a tolerance of 0.01.
				if (Vector2.Distance(myRectTransform.anchoredPosition, targetPos.Value) > 1)
				{
					myRectTransform.anchoredPosition = Vector2.MoveTowards(myRectTransform.anchoredPosition, targetPos.Value, moveSpeed * Time.deltaTime);
				}
				else
				{
					targetPos = null;
				}
			}

			// scale
			if (targetScale != null)
			{
                if (Vector2.Distance(myRectTransform.localScale, targetScale.Value) > 0.01f)
                {
                    myRectTransform.localScale = Vector2.MoveTowards(myRectTransform.localScale, targetScale.Value, scaleSpeed * Time.deltaTime);
                }
                else
                {
                    targetScale = null;
                }
			}
		}

		public void PlayAnimation(string trigger)
		{
            myAnimator.SetTrigger(trigger);
		}

		public void SetNewScale(float scale, float speed = 0)
		{
            targetScale = new Vector2(scale, scale);
			// A speed of zero or less keeps the previous speed, so one custom speed stays in
			// effect for later calls.
			if (speed > 0)
				scaleSpeed = speed;
		}

        public void SetNewPosition(float x, float y, float speed = 0)
        {
            targetPos = new Vector3(x, y);
            if (speed > 0)
                moveSpeed = speed;
        }

        #region Exploded

        /// <summary>
        /// Play a little animation and hide this gameobject
        /// </summary>
        public void Explose()
        {
            StartCoroutine(ExploseCrorou());
        }

        IEnumerator ExploseCrorou()
        {
            myFx.Play();
            yield return new WaitForSeconds(0.2f);
            // Deactivating also stops this object's FixedUpdate movement.
            gameObject.SetActive(false);
        }

        #endregion
	}
}

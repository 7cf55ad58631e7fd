namespace TalreLin.School.Core.Activities.Quiz.Views
{
	using AccountServices;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.EventSystems;


	/// <summary>
	/// This script contains animations specifically made for ProgressionButton (AKA ResetButton)
	/// </summary>
	public class ResetButtonView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		private TalreLin.AccountServices.Utilities.TimedButton timedButton;
		[SerializeField]
		private GameObject fillBackground;
		[SerializeField]
		private GameObject background;
		[SerializeField]
		private Vector3 hoverScale = new Vector3(1.2f, 1.2f, 1.0f);
		[SerializeField]
		private float animationDuration = 0.15f;
		private float duration;
		private Vector3 cachedScale;
		private Vector3 cachedPosition;
		private Vector3 fillBackgroundCachedScale;
		private Vector3 backgroundCachedScale;
		private bool isPointerDownAnimationOngoing = false;
		/// <summary>
		/// if the timer has started a pointer down animation is played
		/// </summary>
		/// <param name="timedButton"></param>
		private void OnTimerStart(TalreLin.AccountServices.Utilities.TimedButton timedButton) {
			// Shake and growth run for the button's full hold duration, so the animation ends
			// together with the timer.
			PointerDownAnimation();
		}

		private void OnTimerEnd(TalreLin.AccountServices.Utilities.TimedButton timedButton)
		{
			ResetProportions(Ease.OutBounce);
		}
		private void OnTimerReset(TalreLin.AccountServices.Utilities.TimedButton timedButton)
		{
			ResetProportions(Ease.OutBack);
		}

		private void Start() {
			this.timedButton.TimerStart.AddListener(this.OnTimerStart);
			this.timedButton.TimerEnd.AddListener(this.OnTimerEnd);
			this.timedButton.TimerReset.AddListener(this.OnTimerReset);
		}

		private void OnDestroy()
		{
			this.timedButton.TimerStart.RemoveListener(this.OnTimerStart);
			this.timedButton.TimerEnd.RemoveListener(this.OnTimerEnd);
			this.timedButton.TimerReset.RemoveListener(this.OnTimerReset);
		}

		//assign the proper value for the scales and the position
		bool isFirstUse = true;
		/// <summary>
		/// Captures resting scales, position and hold duration on first hover instead of in Start;
		/// until a pointer has entered once, these cached values are all zero.
		/// </summary>
		private void FixProportions() {
			isFirstUse = false;
			duration = timedButton.duration;
			cachedScale = transform.localScale;
			fillBackgroundCachedScale = fillBackground.transform.localScale;
			backgroundCachedScale = background.transform.localScale;
			cachedPosition = transform.localPosition;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// first time used
			if (isFirstUse) {
				FixProportions();
			}

			// if the pointer down animation is not ongoing play the pointer enter animation
			if (isPointerDownAnimationOngoing == false) {
				// Skipped while held so the hover tween does not fight the press scale-up.
				transform.DOScale(hoverScale, animationDuration);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// if the pointer down animation is not ongoing play the pointer exit animation
			if (isPointerDownAnimationOngoing == false) {
				transform.DOScale(cachedScale, animationDuration);
			}
		}

		//reset to the cached proportions with the given ease, OutBounce for onEnd, OutBack for onReset
		private void ResetProportions(Ease ease)
		{
			isPointerDownAnimationOngoing = false;
			// Kills running tweens first, otherwise the shake and scale-up would keep moving the
			// transforms after the snap back.
			transform.DOKill();
			fillBackground.transform.DOKill();
			background.transform.DOKill();
			transform.DOScale(cachedScale, animationDuration * 2).SetEase(ease);
			fillBackground.transform.DOScale(fillBackgroundCachedScale, animationDuration * 2).SetEase(ease);
			background.transform.DOScale(backgroundCachedScale, animationDuration * 2).SetEase(ease);
			// Restores position as well because DOShakePosition can leave the button offset when
			// killed mid-shake.
			transform.DOLocalMove(cachedPosition, animationDuration * 2);
		}

		//pointerDown animation
		private void PointerDownAnimation()
		{
			// the pointer down animation is playing
			isPointerDownAnimationOngoing = true;
			transform.DOShakePosition(duration, 3f)              // play the shake animation on pointer down
				.SetEase(Ease.InQuint);
			fillBackground.transform.DOScale(hoverScale, duration)     // play the scale up animation on the fill background
			.SetEase(Ease.OutCirc);
			background.transform.DOScale(hoverScale, duration)     // play the scale up animation on the background
				.SetEase(Ease.OutCirc);
			// The button itself grows 1.6 times past hover scale, e.g. 1.2 becomes 1.92, while the
			// backgrounds stop at hover scale.
			transform.DOScale(hoverScale * 1.6f, duration)       // play the scale up animation on the button itself
				.SetEase(Ease.OutCirc);
		}
	}
}

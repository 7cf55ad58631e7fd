/*
 * Drives the quiz question ribbon: DisplayQuestion fills and shows the question texts and pops the
 * ribbon in, GoodAnswer slides it out, and WrongAnswer shakes it. Clicks on the validate button
 * and the reset button's timer end are forwarded as the onValidate and onReset events. These are
 * wired in Awake and unwired in OnDestroy. Awake also caches the ribbon's laid-out position and
 * size, which PopIn animates back to, so PopIn must not run before Awake.
 */
namespace TalreLin.School.Core.Activities.Quiz.Views
{
	using System;
	using System.Collections;
	using AccountServices;
	using AccountServices.Utilities;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	using TalreLin.School.Utilities;

	public class ActivityQuizTextBoxView : MonoBehaviour
	{
		/// <summary>
		/// This is the absolute anchored position the ribbon slides to in PopOut, not an offset.
		/// </summary>
		[SerializeField]
		private Vector2 popOutPosition = new Vector2(0f, -100f);

		[SerializeField]
		private float popOutDuration = .3f;

		[SerializeField]
		private float popInDuration = .7f;

		[SerializeField]
		private float errorShakeMagnitude = .1f;

		[SerializeField]
		private Text textQuestion;

		[SerializeField]
		private Text textNumericalQuestion;

		[SerializeField]
		private TimedButton resetButton;

		[SerializeField]
		private Button validateButton;

		[SerializeField]
		private RectTransform questionRibbon;

		[SerializeField]
		private Transform errorShakeTransform;

		[Header("Validate Button")]
		[SerializeField]
		private Image validateIcon;

		[SerializeField]
		private Sprite validateCheckIcon;

		[SerializeField]
		private Sprite validateInputIcon;

		/// <summary>
		/// Set while a shake coroutine runs, so overlapping WrongAnswer calls are ignored instead
		/// of stacking.
		/// </summary>
		private bool shaking;
		private Vector2 cachedPosition;
		private Vector2 cachedSizeDelta;

		public event Action onValidate;

		public event Action onReset;

		public IconType ValidateIconType
		{
			get
			{
				// Any sprite other than the check sprite, including a custom one set through
				// ValidateIcon, reads as Input.
				return this.ValidateIcon == this.validateCheckIcon ? IconType.Check : IconType.Input;
			}

			set
			{
				this.ValidateIcon = value == IconType.Check ? this.validateCheckIcon : this.validateInputIcon;
			}
		}

		public Sprite ValidateIcon
		{
			get
			{
				return this.validateIcon.sprite;
			}
			set
			{
				this.validateIcon.sprite = value;
			}
		}

		private void PopIn()
		{
			// Starts 12 units above the cached position (subtracting a negative offset) with a
			// size delta of (-700, -67). Both are then tweened back to the cached values over
			// popInDuration, and OutBack overshoots slightly before settling.
			this.questionRibbon.anchoredPosition = this.cachedPosition - new Vector2(0f, -12f);
			this.questionRibbon.sizeDelta = new Vector2(700f * -1f, 67f * -1f);

			this.questionRibbon.DOAnchorPos(this.cachedPosition, this.popInDuration)
				.SetEase(Ease.OutBack)
				;
			this.questionRibbon.DOSizeDelta(this.cachedSizeDelta, this.popInDuration)
				.SetEase(Ease.OutBack)
				;
		}

		private void PopOut()
		{
			this.questionRibbon.DOAnchorPos(this.popOutPosition, this.popOutDuration).SetEase(Ease.OutCirc);
		}

		private void Awake()
		{
			this.validateButton.onClick.AddListener(this.OnValidateHandler);
			this.resetButton.TimerEnd.AddListener(this.OnResetQuestionHandler);
			this.cachedSizeDelta = this.questionRibbon.sizeDelta;
			this.cachedPosition = this.questionRibbon.anchoredPosition;

		}

		private void OnValidateHandler()
		{
			this.onValidate?.Invoke();
		}

		private void OnResetQuestionHandler(TimedButton btn)
		{
			this.onReset?.Invoke();
		}

		private void OnDestroy()
		{
			this.validateButton.onClick.RemoveListener(this.OnValidateHandler);
			this.resetButton.TimerEnd.RemoveListener(this.OnResetQuestionHandler);
		}

		public void EnableResetButton(bool enabled)
		{
			this.resetButton.gameObject.SetActive(enabled);
		}

		public void EnableValidateButton(bool enabled)
		{
			this.validateButton.gameObject.SetActive(enabled);
		}

		public void DisplayQuestion(string questionText, string numericalQuestionText)
		{
			// A null or empty string hides its text object, so either line can be omitted.
			this.textQuestion.gameObject.SetActive(!string.IsNullOrEmpty(questionText));
			this.textQuestion.text = questionText;
			this.textNumericalQuestion.gameObject.SetActive(!string.IsNullOrEmpty(numericalQuestionText));
			this.textNumericalQuestion.text = numericalQuestionText;
			this.PopIn();
		}

		public void GoodAnswer()
		{
			this.PopOut();
		}

		public void WrongAnswer()
		{
			this.StartCoroutine(this.Shake());
		}

		private IEnumerator Shake()
		{
			if (this.shaking)
			{
				yield break;
			}

			this.shaking = true;
			// Yields the 0.3 s shake, and the flag is cleared only when it finishes.
			yield return AnimationUtils.Shake(this.errorShakeTransform, 0.3f, this.errorShakeMagnitude);
			this.shaking = false;
		}

		public enum IconType
		{
			Check,
			Input
		}
	}
}

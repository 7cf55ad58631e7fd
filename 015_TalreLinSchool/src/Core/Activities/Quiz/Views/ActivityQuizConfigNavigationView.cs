/*
 * Teacher panel that moves a quiz progression by one question step at a time, shows the zero-based
 * step against the total and a title taken from the config name, and slides open or closed as a
 * bouncing bubble.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
	public class ActivityQuizConfigNavigationView : MonoBehaviour
	{
		/// <summary>
		/// Stays null until SetProgressionController is called; the step buttons do nothing until
		/// then.
		/// </summary>
		private ActivityQuizProgressionController progressionController;

		[SerializeField]
		private RectTransform panel;

		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Text countText;

		[SerializeField]
		private RectTransform arrow;

		[SerializeField]
		private RectTransform open;

		[SerializeField]
		private Vector2 bubbleOpenAnchor = Vector2.zero;

		private bool isOpen;

		public void SetProgressionController(ActivityQuizProgressionController controller)
		{
			this.progressionController = controller;
			this.RefreshText();
		}

		private void OnDestroy()
		{
		}

		public void NextStep()
		{
			if (this.progressionController != null)
			{
				// AddStep fires onStep, so the quiz reacts to the skip as if the learner had
				// moved.
				this.progressionController.AddStep(1, true);
				this.RefreshText();
			}
		}

		public void PreviousStep()
		{
			if (this.progressionController != null)
			{
				this.progressionController.AddStep(-1, true);
				this.RefreshText();
			}
		}

		/// <summary>
		/// Reads the controller with no null check, so a controller must be set first.
		/// </summary>
		public bool IsLastStep()
		{
			int currentQuestionStepIndex = this.progressionController.GetCurrentQuestionStepIndex();
			int totalQuestionCount = this.progressionController.GetTotalQuestionCount();
			return currentQuestionStepIndex + 1 == totalQuestionCount;
		}

		private void RefreshText()
		{
			if (this.progressionController != null)
			{
				// Shows the zero-based flat index, so a fresh quiz of 5 steps reads "0 / 5" and a
				// finished one "5 / 5".
				this.countText.text = string.Format("{0} / {1}", this.progressionController.GetCurrentQuestionStepIndex(), this.progressionController.GetTotalQuestionCount());
				// A name such as "Gym_Math_Quiz_3" becomes "Math" and "3" on two lines.
				this.titleText.text = this.progressionController.configName.Replace("Gym_", "").Replace("_Quiz_", "\n");
			}
		}

		private void SetVisible(bool _value)
		{
			this.isOpen = _value;
			// Finishing running tweens first keeps quick toggles from stacking animations.
			this.arrow.DOComplete(false);
			this.panel.DOComplete(false);
			// Closing hides the panel at once, while only the arrow animates back.
			this.panel.gameObject.SetActive(this.isOpen);
			if (this.isOpen)
			{
				this.RefreshText();
				// The bubble starts at the bottom edge below its open anchor and grows from zero
				// scale into place over half a second.
				this.panel.anchorMin = new Vector2(this.bubbleOpenAnchor.x, 0f);
				this.panel.anchorMax = new Vector2(this.bubbleOpenAnchor.x, 0f);
				this.panel.anchoredPosition = Vector3.zero;
				this.panel.localScale = Vector3.zero;
				this.arrow.localScale = Vector3.one * 0.5f;
				this.arrow.DOScale(new Vector3(1f, -1f, 1f), 0.5f).SetEase(Ease.OutBounce);
				this.panel.DOAnchorMax(this.bubbleOpenAnchor, 0.5f, false).SetEase(Ease.OutBounce);
				this.panel.DOAnchorMin(this.bubbleOpenAnchor, 0.5f, false).SetEase(Ease.OutBounce);
				this.panel.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
			}
			else
			{
				this.arrow.localScale = new Vector3(0.5f, -0.5f, 0.5f);
				this.arrow.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
			}
		}

		public void ToggleVisibility()
		{
			this.SetVisible(!this.isOpen);
		}
	}
}

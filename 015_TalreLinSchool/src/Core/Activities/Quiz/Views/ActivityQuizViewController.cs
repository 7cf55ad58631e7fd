/*
 * Injected controller that plays the end-of-quiz sequence and relays progress to the star bar.
 * DisplayEndAnimation is a coroutine: it plays the end clip, waits 0.7 s, instantiates the result
 * popup under a canvas and waits 0.3 s more. It then starts the star bar celebration and waits on
 * the popup's own end animation, which receives the continue and replay callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
    using TalreLin.Zenject.SceneContextHierarchy;
    using UnityEngine.UI.Extensions;
    using Localization = TalreLin.AccountServices.Localization.LegacyLocalizationManager;

    public class ActivityQuizViewController:IDisposable
	{
		[Serializable]
		public class Settings
		{
			/// <summary>
			/// Values serialized under either listed name load into this field.
			/// </summary>
			[FormerlySerializedAs("quizPopupPrefab")]
			[FormerlySerializedAs("quizResultPrefab")]
			public ActivityQuizResultView activityQuizResultPrefab;

			public AudioClip quizEndAudioClip;
		}

		[Inject]
		IInstantiator instantiator         = default;

		[Inject]
		Settings      settings             = default;

		[Inject]
		ActivityQuizStarBarView starBar    = default;

        [Inject]
        private SceneContextMonoLoader homeButton;

		public string GetEndText(int stars)
		{
			// Two or three stars share Feedback_1, while one star, zero or any other count falls
			// to Feedback_2.
			switch (stars)
			{
				case 1: return Localization.Get("Gym.Activity.SliceGame.Feedback_2");
				case 2: return Localization.Get("Gym.Activity.SliceGame.Feedback_1");
				case 3: return Localization.Get("Gym.Activity.SliceGame.Feedback_1");
			}

			return Localization.Get("Gym.Activity.SliceGame.Feedback_2");
		}

		public IEnumerator DisplayEndAnimation(int stars, Action onContinue, Action onReplay, Canvas canvasPopup = null)
		{
			AudioSource.PlayClipAtPoint(settings.quizEndAudioClip, Vector3.zero);
			yield return new WaitForSeconds(0.7f);

            // An explicit canvas takes priority; otherwise the canvas above the home button's
            // RectTransform hosts the popup.
            var parentCanvas=canvasPopup ? canvasPopup : homeButton.GetComponent<RectTransform>().GetParentCanvas();
			var quizPopup   = this.instantiator.InstantiatePrefabForComponent<ActivityQuizResultView>(this.settings.activityQuizResultPrefab, parentCanvas?.transform);

            // Only the popup root's layer is set here; child objects keep the layers from the
            // prefab.
            if (parentCanvas) {
                quizPopup.gameObject.layer = parentCanvas.gameObject.layer;
            }

            yield return new WaitForSeconds(0.3f);

			this.starBar.AnimateYeah(4.5f);
			yield return quizPopup.DisplayEndAnimation(this.GetEndText(stars), 1.4f, stars, onContinue, onReplay);
		}

        public void SetStarbarActive(bool active) {
            starBar.gameObject.SetActive(active);
        }

        public void SetProgression(float progression)
		{
			this.starBar.SetPct(progression);
		}

		public void Dispose()
		{

		}
	}
}

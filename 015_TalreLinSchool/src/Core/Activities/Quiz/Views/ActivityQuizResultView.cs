/*
 * Shows the end-of-quiz result panel with its stars and its Continue and Replay buttons.
 * DisplayEndAnimation sets the text, waits, clears every star and then lights the earned ones one
 * by one with a sound, before revealing the buttons. The buttons start scaled to zero, and
 * ShowButtons both scales them in and attaches their click listeners. A click hides the buttons
 * and removes those listeners, hides the view and raises the matching event. The callbacks passed
 * to DisplayEndAnimation are one-shot: whichever button fires first unsubscribes both of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
    public class ActivityQuizResultView : View
    {
		#region VARIABLES : SerializeField

        [SerializeField] private List<ActivityQuizStarView> starViews;
        [SerializeField] private Button onContinueButton;
        [SerializeField] private Button onReplayButton;
        [SerializeField] private Text text;

        [SerializeField] private AudioClip starSound;
        [SerializeField] private AudioClip starCompleteSound;
        [SerializeField] private AudioClip visibleSound;
        
        #endregion

        #region METHODS : Public

        public string Text
        {
            get => text.text;
            set => text.text = value;
        }

        public event Action onContinue;
        public event Action onReplay;
        
        #endregion

        #region METHODS : Override

        public override void Start()
        {
            base.Start();

            // Buttons stay invisible until ShowButtons scales them up at the end of
            // DisplayEndAnimation.
            onContinueButton.transform.localScale = Vector3.zero;
            onReplayButton.transform.localScale = Vector3.zero;
        }

        #endregion

        #region METHODS : Public
        
        /// <summary>
        /// Each handler calls HideButtons, which removes both click listeners, so the next
        /// ShowButtons call adds them back without stacking.
        /// </summary>
        private void OnReplayHandler()
        {
            HideButtons();
            SetVisible(false);
            onReplay?.Invoke();
        }

        private void OnContinueHandler()
        {
            HideButtons();
            SetVisible(false);
            onContinue?.Invoke();
        }

        public void SetTextAnimation(string text)
        {
            Text = text;
            // Gives the new text a brief punch of 0.15 scale over 0.4 s.
            this.text.transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0.15f), 0.4f, 1, 0.4f);
        }

        public void HideButtons()
        {
            onContinueButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
            onReplayButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
            onContinueButton.onClick.RemoveListener(OnContinueHandler);
            onReplayButton.onClick.RemoveListener(OnReplayHandler);
        }

        public void ShowButtons()
        {
            // The continue button starts after a random delay of up to 0.2 s, so the two buttons
            // do not land in exact step.
            onContinueButton.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBounce).SetDelay(UnityEngine.Random.Range(0f, 0.2f));
            onReplayButton.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBounce);
            onContinueButton.onClick.AddListener(OnContinueHandler);
            onReplayButton.onClick.AddListener(OnReplayHandler);
        }

        public IEnumerator DisplayEndAnimation(string text, float starsDelay, int stars, Action onContinue,
            Action onReplay)
        {
            // Both wrappers are declared before cleanBoth so it can capture them. Running either
            // one removes both, so one click triggers exactly one of the caller's callbacks, once.
            Action onContinueOnce = null, onReplayOnce = null;
            Action cleanBoth = () =>
            {
                this.onContinue -= onContinueOnce;
                this.onReplay -= onReplayOnce;
            };
            
            this.onContinue += onContinueOnce = () =>
            {
                cleanBoth();
                onContinue();
            };
            this.onReplay += onReplayOnce = () =>
            {
                cleanBoth();
                onReplay();
            };

            Text = text;
            yield return new WaitForSeconds(starsDelay);

            // Every star is reset first, so stars from an earlier result do not carry over.
            foreach (ActivityQuizStarView starView in starViews)
            {
                starView.Achieved = false;
            }

            // stars indexes starViews from 0, so it must be no larger than the list's count. Each
            // star plays its sound 0.3 s after the previous one.
            for (int i = 0; i < stars; i++)
            {
                starViews[i].Achieve();
                AudioSource.PlayClipAtPoint(starSound, Vector3.zero);
                yield return new WaitForSeconds(0.3f);
            }

            // The completion sound plays only when exactly three stars are earned.
            if (stars == 3)
            {
                yield return new WaitForSeconds(0.45f);
                AudioSource.PlayClipAtPoint(starCompleteSound, Vector3.zero);
            }

            ShowButtons();
        }

        #endregion

        #region METHODS : VIRTUAL

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            // The sound plays on both showing and hiding, before the base animation runs.
            AudioSource.PlayClipAtPoint(visibleSound, Vector3.zero);
            yield return base.SetVisibleAnimation(visible);
        }
        #endregion
    }
}

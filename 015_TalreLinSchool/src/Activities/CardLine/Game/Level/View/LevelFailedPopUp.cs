/*
 * Replay pop-up shown when a level step is lost. It localizes its label in Start and records
 * button clicks in JustClicked, which CardLineGame polls after showing it.
 */
using TalreLin.AccountServices.Localization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.School.Activities.CardLine.Game.Level.View {
    public class LevelFailedPopUp : valrovia.ViewSystem.View {

        [Header("Dependencies")]
        [SerializeField] Text text = default;
        [SerializeField] Button button = default;
        [SerializeField] CanvasGroup canvasGroup = default;

        [SerializeField] bool justClicked;
        public bool JustClicked { get { return justClicked; } }

        public System.Action Click;

        public override void Start() {
            base.Start();
            button.onClick.AddListener(OnClick);
            text.text = LegacyLocalizationManager.Get("Gym.Activity.CardLine.Replay");
        }

        public override IEnumerator SetVisibleAnimation(bool visible) {
            // Clearing the flag whenever visibility changes means a click from an earlier showing
            // does not count for the next one.
            justClicked = false;
            yield return base.SetVisibleAnimation(visible);
        }

        private void OnClick() {
            if (Click != null) Click();
            justClicked = true;
        }
    }
}

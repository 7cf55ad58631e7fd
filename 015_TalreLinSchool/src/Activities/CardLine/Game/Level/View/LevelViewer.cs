/*
 * Hosts the horizontally scrolling list of level tiles and keeps the current level in step with
 * the scroll position. Start gathers the child LevelViews present at that point and labels them by
 * position, and AddLevel adds prefab instances at run time. Update applies inspector edits through
 * "Old" twin fields, as LevelView does. It also copies the scroll snap's page back into
 * currentLevel when the player swipes, playing the change sound no more than once every 0.2 s.
 * SetCurrentLevel stores the index and shows the previous and next arrows only when there is a
 * page in that direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using valrovia.ViewSystem;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Utilities;
using TalreLin.Entities.Attributes;
using Object = UnityEngine.Object;

namespace TalreLin.School.Activities.CardLine.Game.Level.View {
    public class LevelViewer : valrovia.ViewSystem.View {
        public Action ButtonBackClick;

        [ReadOnlyInInspector]
        [SerializeField]
        private List<LevelView> levels = new List<LevelView>();

        [Header("Dependencies")]
        [SerializeField]
        private HorizontalScrollSnap horizontalScrollSnap;

        [SerializeField]
        private LevelView levelViewPrefab;

        [SerializeField]
        private CanvasGroup buttonsCanvasGroup;

        [SerializeField]
        private CanvasGroup backgroundCanvasGroup;

        [SerializeField]
        private CanvasGroup textCanvasGroup;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private AudioClip changeLevelSound;

        [SerializeField]
        private TimedButton homeButton;

        [Header("Parameters")]
        [SerializeField]
        private int currentLevel;

        [SerializeField]
        private bool interactable;

        [SerializeField]
        private string title;

        /// <summary>
        /// Starts at -1, so the first Update after a change always differs and applies the level.
        /// </summary>
        private int currentLevelOld = -1;

        private bool interactableOld;

        private string titleOld;

        private float lastChangeLevelTime;

        public AudioClip ChangeLevelSound {
            get => changeLevelSound;
            set => changeLevelSound = value;
        }

        public override void Start() {
            base.Start();

            title = LegacyLocalizationManager.Get("Gym.Activity.CardLine.ChooseLevel");

            // Replaces the list with the LevelView children present when Start runs. Each is
            // labelled with its 1-based position, for example the third child becomes "Level 3" in
            // the localized wording.
            levels = GetComponentsInChildren<LevelView>().ToList();

            for (var i = 0; i < levels.Count; i++) {
                levels[i].SetLabel(LegacyLocalizationManager.Get("Gym.Activity.CardLine.Level") + " " + (i + 1));
            }

            SetCurrentLevel(currentLevel);
        }

        private void Update() {
            UpdateCurrentLevel();
            UpdateTitle();
            UpdateInteractable();
        }

        private void UpdateInteractable() {
            if (interactable != interactableOld) {
                SetInteractable(interactable);
            }
        }

        private void UpdateTitle() {
            if (title != titleOld) {
                SetTitle(title);
            }
        }

        private void UpdateCurrentLevel() {
            if (currentLevel != currentLevelOld) {
                // Using '=' is for the inspector, see 'SetCurrentLevel'
                SetCurrentLevel(currentLevel);
            }

            // Runs when the player has scrolled to another page. The scroll snap is already on
            // that page, so the level is stored without moving the screen.
            if (currentLevel != horizontalScrollSnap.CurrentPage) {
                SetCurrentLevel(horizontalScrollSnap.CurrentPage, false);

                // The 0.2 s gap limits the sound: two page changes 0.1 s apart play it only once.
                if (changeLevelSound && Time.time - lastChangeLevelTime > 0.2f) {
                    lastChangeLevelTime = Time.time;

                    SoundMgr.PlaySoundOnCam(changeLevelSound, 0.4f);
                }
            }
        }

        public void SetTitle(string text) {
            titleText.text = text;
            title = text;
            titleOld = text;
        }

        public string GetTitle() {
            return title;
        }

        public void SetInteractable(bool interactable) {
            this.interactable = interactable;
            interactableOld = interactable;
            buttonsCanvasGroup.interactable = interactable;
        }

        public bool GetInteractable() {
            return interactable;
        }

        /// <summary>
        /// The label is appended to the localized "Level" prefix. SetCurrentLevel runs again
        /// without scrolling so the next arrow accounts for the new count.
        /// </summary>
        public LevelView AddLevel(string label, bool complete, bool locked) {
            var levelView = Instantiate(levelViewPrefab);
            levelView.SetLabel(LegacyLocalizationManager.Get("Gym.Activity.CardLine.Level") + " " + label);
            levelView.SetComplete(complete);
            levelView.SetLocked(locked);
            horizontalScrollSnap.AddChild(levelView.gameObject);
            levels.Add(levelView);
            SetCurrentLevel(currentLevel, false);
            return levelView;
        }

        /// <summary>
        /// Unlocks levels 0 to level and marks those below it complete. With level 2, views 0, 1
        /// and 2 are unlocked and 0 and 1 are complete. Views above it are left as they are, not
        /// locked again.
        /// </summary>
        public void SetLevel(int level) {
            for (var i = 0; i < levels.Count; i++) {
                var levelView = levels[i];

                if (i <= level) {
                    levelView.SetLocked(false);
                }

                if (i < level) {
                    levelView.SetComplete(true);
                }
            }
        }

        /// <summary>
        /// Stores the value as given, even a negative one, but clamps a local copy to 0 for
        /// scrolling and the arrows. For example, -1 is stored as -1, while the screen uses page 0
        /// and the previous arrow is hidden.
        /// </summary>
        public void SetCurrentLevel(int currentLevel, bool gotoScreen = true) {
            this.currentLevel = currentLevel;
            currentLevelOld = currentLevel;

            currentLevel = currentLevel < 0 ? 0 : currentLevel;

            // An index past the last level does not scroll the view, but it is still stored and
            // used for the arrows.
            if (gotoScreen && currentLevel < levels.Count) {
                horizontalScrollSnap.GoToScreen(currentLevel, false);
            }

            horizontalScrollSnap.PrevButton.SetActive(currentLevel > 0);
            // With no levels, Count - 1 is -1, so the next arrow stays hidden.
            horizontalScrollSnap.NextButton.SetActive(currentLevel < levels.Count - 1);
        }

        public int GetCurrentLevel() {
            return currentLevel;
        }

        public int GetLevelIndex(LevelView levelView) {
            // Returns -1 for a view that is not in the list.
            return levels.IndexOf(levelView);
        }
    }
}

/*
 * Connects a LevelBundle to the scrolling level viewer and drives the level-menu transitions.
 * SetLevelBundle creates one view per level and keeps view-to-level and level-to-view maps for the
 * lookups in both directions. Clicks on unlocked views are turned into onLevelSelected with the
 * matching Level. The coroutines handle the screen changes: LaunchLevelAnimation hides the menu
 * when a level starts, CompleteLevelAnimation shows it again, marks the level done and unlocks the
 * next one, and ShutDownLevelAnimation simply shows it again. Along the way they swap the app-exit
 * button for the back button and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.Game.Level.View {
    public class LevelViewSystem : MonoBehaviour {
        /// <summary>
        /// The two maps are filled together in SetLevelBundle and always hold the same pairs in
        /// opposite directions.
        /// </summary>
        private readonly Dictionary<LevelView, Level> levelViewMap = new Dictionary<LevelView, Level>();

        private readonly Dictionary<Level, LevelView> viewLevelMap = new Dictionary<Level, LevelView>();

        [Header("Dependencies")]
        [SerializeField]
        private LevelViewer levelViewer;

        [SerializeField]
        private GameObject shutDownAppButton;

        [SerializeField]
        private Button shutDownLevelSessionButton;

        [Header("Parameters")]
        [InjectOptional]
        [SerializeField]
        [Tooltip("Beware this can be overriden by injection")]
        private Settings settings;

        private LevelBundle levelBundle;

        public event Action<Level> onLevelSelected;

        public event Action onBackToMainMenu;

        private void Start() {
            shutDownLevelSessionButton.onClick.AddListener(ShutDownLevelSessionButtonClick);
            // The back button stays hidden until a level is launched.
            shutDownLevelSessionButton.gameObject.SetActive(false);

            // Settings must be set by then, either serialized or injected.
            levelViewer.ChangeLevelSound = settings.changeLevel;
        }

        public void SetLevelBundle(LevelBundle levelBundle) {
            this.levelBundle = levelBundle;
            var i = 0;
            foreach (var level in levelBundle.levels) {
                // Only the first level (i == 0) starts unlocked, and every view starts not
                // complete.
                var levelView = levelViewer.AddLevel(level.name, false, i > 0);
                levelViewMap[levelView] = level;
                viewLevelMap[level] = levelView;
                levelView.Selected += OnLevelSelected;
                i += 1;
            }
        }

        public void SetLevel(int level) {
            levelViewer.SetLevel(level);
        }

        public void GoToLevel(int level) {
            levelViewer.SetCurrentLevel(level);
        }

        private void OnLevelSelected(LevelView levelView) {
            // Locked views are filtered out here as well as in LevelView, so onLevelSelected only
            // receives levels the player can play.
            if (levelView.GetLocked() == false && onLevelSelected != null) {
                onLevelSelected(GetLevel(levelView));
            }
        }

        private void ShutDownLevelSessionButtonClick() {
            if (onBackToMainMenu != null) {
                onBackToMainMenu();
            }
        }

        /// <summary>
        /// Returns null for a view that SetLevelBundle did not create.
        /// </summary>
        private Level GetLevel(LevelView levelView) {
            if (levelViewMap.ContainsKey(levelView) == false) {
                return null;
            }

            return levelViewMap[levelView];
        }

        private LevelView GetLevelView(Level level) {
            if (viewLevelMap.ContainsKey(level) == false) {
                return null;
            }

            return viewLevelMap[level];
        }

        /// <summary>
        /// Waits one frame, then scrolls to the level if it is not already current, allowing 0.5 s
        /// for the scroll. It then shows the back button in place of the app-exit button, plays the
        /// launch sound and hides the viewer if it is active.
        /// </summary>
        public IEnumerator LaunchLevelAnimation(Level level) {
            yield return null;

            var levelView = GetLevelView(level);
            if (levelViewer.GetLevelIndex(levelView) != levelViewer.GetCurrentLevel()) {
                levelViewer.SetCurrentLevel(levelViewer.GetLevelIndex(levelView));
                yield return new WaitForSeconds(0.5f);
            }

            if (shutDownAppButton) {
                shutDownAppButton.SetActive(false);
            }

            if (shutDownLevelSessionButton) {
                shutDownLevelSessionButton.gameObject.SetActive(true);
            }

            SoundMgr.PlaySoundOnCam(settings.launchLevel, 0.4f);
            if (levelViewer.isActiveAndEnabled) {
                yield return levelViewer.SetVisibleAsync(false);
            }
        }

        /// <summary>
        /// Reopens the menu, stars the finished level, then scrolls to the next level and unlocks
        /// it.
        /// </summary>
        public IEnumerator CompleteLevelAnimation(Level level) {
            if (shutDownAppButton) {
                shutDownAppButton.SetActive(true);
            }

            if (shutDownLevelSessionButton) {
                shutDownLevelSessionButton.gameObject.SetActive(false);
            }

            yield return levelViewer.SetVisibleAsync(true);

            var levelView = GetLevelView(level);

            yield return new WaitForSeconds(0.2f);

            levelView.SetComplete(true);

            yield return new WaitForSeconds(0.6f);

            var levelIndex = levelBundle.levels.IndexOf(level);

            // The index is incremented before the bounds check. Finishing level 2 of 5 moves to 3
            // and unlocks it; finishing level 4 gives 5, which is not below 5, so nothing is
            // unlocked after the last level.
            if (++levelIndex < levelBundle.levels.Count) {
                levelViewer.SetCurrentLevel(levelIndex);

                yield return new WaitForSeconds(0.5f);

                levelView = GetLevelView(levelBundle.levels[levelIndex]);

                levelView.SetLocked(false);
            }
        }

        /// <summary>
        /// Reopens the menu without changing any level state.
        /// </summary>
        public IEnumerator ShutDownLevelAnimation() {
            if (shutDownAppButton) {
                shutDownAppButton.SetActive(true);
            }

            if (shutDownLevelSessionButton) {
                shutDownLevelSessionButton.gameObject.SetActive(false);
            }

            yield return levelViewer.SetVisibleAsync(true);
        }

        [Serializable]
        public class Settings {
            public AudioClip changeLevel;

            public AudioClip launchLevel;
        }
    }
}

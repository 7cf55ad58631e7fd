/*
 * Runs the level-based card line game. It loads saved progress and lets the level view pick a
 * level. It then plays that level's steps one after another through the card line manager, keeping
 * hearts, timer, music and step text in line with each session. Progress is a single level index
 * in profile storage: finishing the level at that index moves it forward and saves it. A lost step
 * shows a replay pop-up and restarts the whole level, while going back to the main menu saves,
 * stops all of this component's coroutines and tears the views down. Manager event handlers are
 * attached per step and detached whenever a session ends, is lost or is abandoned.
 */
using System.Collections;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Utilities;
using TalreLin.School.Activities.CardLine.CardLine;
using TalreLin.School.Activities.CardLine.Game.Level;
using TalreLin.School.Activities.CardLine.Game.Level.View;
using TalreLin.School.Activities.CardLine.View.Heart;
using TalreLin.School.Activities.CardLine.View.Timer;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Game {
    public class CardLineGame : ActivityController {
        /// <summary>
        /// Key under which State is read from and written to the injected profile storage.
        /// </summary>
        public const string StorageKey = "CardLineGameLevel";

        [Header("Dependencies")]
        [Inject(Id = "Profile")] private IFullDataStorage dataStorage;
        [SerializeField] private LevelViewSystem levelViewSystem;
        [SerializeField] private CardLineManager cardLineManager;
        [SerializeField] private AudioSource music;
        [SerializeField] private FeedbackPlayer animEnd;
        [SerializeField] private HeartCounterView heartCounter;
        [SerializeField] private LevelFailedPopUp levelFailedPopUp;
        [SerializeField] private Text stepText;
        [SerializeField] private TimerView timer;
        [Header("Parameters")]
        [SerializeField, InjectOptional, Tooltip("Warn: might be overriden by injection")] private Settings settings = null;
        [SerializeField] private LevelBundle levelBundle;
        [SerializeField] private bool unblockLevels;
        [SerializeField] private int numberOfHeartsPerLevel = 3;
        
        /// <summary>
        /// Saved progress, loaded in Start before the level view is positioned on its index.
        /// </summary>
        private State state;
        /// <summary>
        /// Index of the step being played in currentLevel; reset to 0 each time a level starts or
        /// restarts.
        /// </summary>
        private int levelStepIndex;
        private Level.Level currentLevel;

        [System.Serializable] public class Settings {
            public AudioClip audioLose;
            public AudioClip audioSpawnHearts;
            public AudioClip audioWin;
        }

        /// <summary>
        /// Persisted progress: levelIndex is the furthest level reached, and two states are equal,
        /// and hash alike, exactly when their indices match.
        /// </summary>
        [System.Serializable] public class State : System.IEquatable<State> {
            [SerializeField] public int levelIndex;
            public bool Equals(State other) {
                if (other == null) {
                    return false;
                }
                if (ReferenceEquals(this, other)) {
                    return true;
                }
                return levelIndex == other.levelIndex;
            }
            public override bool Equals(object obj) {
                if (obj == null) {
                    return false;
                }
                if (ReferenceEquals(this, obj)) {
                    return true;
                }
                if (obj.GetType() != this.GetType()) {
                    return false;
                }
                return Equals((State)obj);
            }
            public override int GetHashCode() {
                return levelIndex;
            }
        }

        void Load() {
            state = dataStorage.GetOrCreateSafe<State>(StorageKey);
        }

        void Save() {
            dataStorage.Set(StorageKey, state);
        }

        /// <summary>
        /// Order matters: state is loaded before the level view is set to state.levelIndex, and the
        /// timer stays hidden until a timed step shows it.
        /// </summary>
        public void Start() {
            Load();
            timer.gameObject.SetActive(false);

            levelBundle = levelBundle ?? Resources.Load<LevelBundle>("LevelBundle");
            levelViewSystem.SetLevelBundle(levelBundle);
            levelViewSystem.onLevelSelected += OnLevelSelected;
            levelViewSystem.onBackToMainMenu += OnBackToMainMenu;

            levelViewSystem.SetLevel(state.levelIndex);
            levelViewSystem.GoToLevel(state.levelIndex);
        }

        /// <summary>
        /// Saving first keeps progress even when a level is interrupted; StopAllCoroutines then
        /// ends any running LevelPlaySession.
        /// </summary>
        void OnBackToMainMenu() {
            Save();

            StopAllCoroutines();
            StartCoroutine(BackToMainMenuAnimation());
        }

        IEnumerator BackToMainMenuAnimation() {
            // Detaching before stopping the session keeps the halted session from calling back
            // into this game.
            cardLineManager.OnCardRefused -= OnCardRefused;
            cardLineManager.OnPlaySessionWin -= OnLevelStepWon;
            cardLineManager.OnPlaySessionLost -= OnLevelStepLost;
            cardLineManager.OnPlaySessionComplete -= OnLevelStepComplete;

            // The teardown coroutines are started side by side and not awaited, so this routine
            // finishes in its first frame.
            if (cardLineManager.PlaySession) {
                StartCoroutine(cardLineManager.StopPlaySession());
            }

            StartCoroutine(levelFailedPopUp.SetVisibleAsync(false));
            StartCoroutine(levelViewSystem.ShutDownLevelAnimation());

            heartCounter.SetHeartCount(0);

            if (timer.gameObject.activeInHierarchy) {
                timer.StopAllCoroutines();
                timer.StartCoroutine(timer.DestroyAnimation(0.5f, false));
            }

            yield break;
        }

        public void OnLevelSelected(Level.Level level) {
            StartCoroutine(LevelSelectedAnimation(level));
        }

        /// <summary>
        /// Clears the old step text, plays the launch animation, pauses one second, then plays the
        /// level.
        /// </summary>
        IEnumerator LevelSelectedAnimation(Level.Level level) {
            ResetStepText();
            yield return levelViewSystem.LaunchLevelAnimation(level);

            yield return new WaitForSeconds(1.0f);

            yield return LevelPlaySession(level);
        }

        IEnumerator LevelPlaySession(Level.Level level) {
            // Starting at step 0 means a retry after a loss replays the level from its beginning.
            currentLevel = level;
            levelStepIndex = 0;
            LevelStep levelStep = level.GetStep(levelStepIndex);

            SoundMgr.PlaySoundOnCam(settings.audioSpawnHearts);
            // Hearts are rebuilt to the level's count and filled completely, one heart per allowed
            // try.
            heartCounter.SetHeartCount(level.HeartCount, true);
            heartCounter.SetHealthFromHeartCount(level.HeartCount);
            heartCounter.Bump();

            while (levelStep != null) {
                UpdateStepText(level, levelStepIndex);
                timer.gameObject.SetActive(levelStep.IsTimed);

                // A timed step first plays its timer spawn animation, and the countdown starts
                // only after the music fade begins.
                if (levelStep.IsTimed) {
                    yield return timer.SpawnAnimation(1f, (float)levelStep.timer);
                }

                // Music rises from its current volume to 1 over 2 seconds without waiting;
                // OnLevelStepComplete fades it back to 0.
                StartCoroutine(AnimationUtils.Fade(music, music.volume, 1f, 2, VALROVIA.Core.Math.Ease.QuintInOut));

                if (levelStep.IsTimed) {
                    timer.Run(levelStep.timer);
                }

                // Handlers are attached just for this step and detached right after the session
                // returns.
                cardLineManager.OnCardRefused += OnCardRefused;
                cardLineManager.OnPlaySessionWin += OnLevelStepWon;
                cardLineManager.OnPlaySessionLost += OnLevelStepLost;
                cardLineManager.OnPlaySessionComplete += OnLevelStepComplete;

                // Every step allows as many tries as the level has hearts. The hearts follow the
                // remaining tries through OnCardRefused.
                yield return cardLineManager.StartPlaySession(levelStep.cardBundle, (int)levelStep.cardCount,
                    (float)levelStep.minValue, (float)levelStep.maxValue, level.HeartCount, levelStep.timer);

                cardLineManager.OnCardRefused -= OnCardRefused;
                cardLineManager.OnPlaySessionWin -= OnLevelStepWon;
                cardLineManager.OnPlaySessionLost -= OnLevelStepLost;
                cardLineManager.OnPlaySessionComplete -= OnLevelStepComplete;

                // Only a step that showed the timer needs its destroy animation.
                if (timer.gameObject.activeInHierarchy) {
                    yield return timer.DestroyAnimation(1f, false);
                }

                yield return new WaitForSeconds(1.2f);

                levelStepIndex++;
                // GetStep returns null past the last step, which ends the loop.
                levelStep = level.GetStep(levelStepIndex);
            }

            // Progress advances only when the finished level is the one at the saved index: with
            // levelIndex 2, finishing level 2 sets it to 3, while replaying level 0 leaves it at
            // 2.
            if (level == levelBundle.GetLevel(state.levelIndex)) {
                state.levelIndex += 1;
            }
            Save();
            yield return levelViewSystem.CompleteLevelAnimation(level);
        }

        IEnumerator OnLevelStepComplete() {
            yield return AnimationUtils.Fade(music, 1f, 0f, 0.3f, VALROVIA.Core.Math.Ease.QuartInOut);
        }

        IEnumerator OnLevelStepLost() {
            Level.Level level = currentLevel;

            // A timed step lost with no time left empties every heart at once and plays the lose
            // sound; a loss through refusals has already drained them via OnCardRefused.
            if (level.GetStep(levelStepIndex).IsTimed && !cardLineManager.PlayerHasTimeLeft) {
                SoundMgr.PlaySoundOnCam(settings.audioLose);
                heartCounter.SetHealthFromHeartCount(0, true);
            }

            // Waits for the player to press replay before hiding the pop-up.
            yield return levelFailedPopUp.SetVisibleAsync(true);

            yield return new WaitUntil(() => levelFailedPopUp.JustClicked);
            yield return levelFailedPopUp.SetVisibleAsync(false);

            if (timer.gameObject.activeInHierarchy) {
                yield return timer.DestroyAnimation(0.5f, false);
            }

            // Detaching the handlers and stopping this component's coroutines, including the
            // running LevelPlaySession, keeps the restarted level from running beside the old one.
            cardLineManager.OnCardRefused -= OnCardRefused;
            cardLineManager.OnPlaySessionWin -= OnLevelStepWon;
            cardLineManager.OnPlaySessionLost -= OnLevelStepLost;
            cardLineManager.OnPlaySessionComplete -= OnLevelStepComplete;
            StopAllCoroutines();
            StartCoroutine(LevelPlaySession(level));
        }

        private void OnCardRefused() {
            // Health follows the remaining tries: with 3 hearts and 2 tries left the counter shows
            // 2/3, and the bump marks the loss.
            heartCounter.SetHealthFromHeartCount(cardLineManager.PlaySessionRemainingTries, true);
            heartCounter.Bump(2f);
        }

        IEnumerator OnLevelStepWon() {
            animEnd.Play();
            yield break;
        }

        void UpdateStepText(Level.Level level, int stepIndex) {
            // An index past the end is clamped to the last step, and the shown step number is
            // one-based, so index 0 of 3 steps reads 1 / 3.
            stepIndex = stepIndex < level.Steps.Count ? stepIndex : level.Steps.Count - 1;
            stepText.text = $"{LegacyLocalizationManager.Get("Gym.Activity.CardLine.Level")} " + level.name + "\t\t"
                + LegacyLocalizationManager.Get("Gym.Activity.CardLine.Step") + " " + (stepIndex + 1) + " / " + level.Steps.Count;
        }

        void ResetStepText() {
            stepText.text = "";
        }
    }
}

/*
 * Boots the hub scene from Start: it builds the scenery and the session title bar from prefabs
 * named in the injected HubConfig, wires the scenery's chapter callbacks, and initializes the
 * session, sandbox, quiz and book panels, the digicode, the star counter, the sticker button and
 * the avatar, then reopens the screen stored in the saved status. Navigation goes through
 * NavigationManager, while the last screen, main scroll position and opened chapter, theme and
 * session live in the injected StatusManager, which is saved on every screen change once the
 * restore has run. The scenery linker is created first because InitScenery, the digicode and the
 * avatar all receive it. The last-screen restore runs only after every panel has been initialized.
 * While the navigation animator runs, the root CanvasGroup stops taking input.
 */
using System;
using System.Collections;
using System.Linq;
using TalreLin.School.Books;
using TalreLin.School.Core;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Hub.Digipad;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.ScreenCreation;
using TalreLin.School.Products;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Stickers.Views.StickerPack;
using TalreLin.AccountServices.TeacherAccess;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Hub
{
    /// <summary>
    /// Fields marked [SerializeField] are scene references set in the inspector; fields marked
    /// [Inject] are supplied by the Zenject container.
    /// </summary>
    public class HubManager : MonoBehaviour
    {
        /// <summary>
        /// Main hub controller class. Stores all the sub-managers and initializes all
        /// the hub relaeted elements.
        /// </summary>
        [Header("SubManagers")]
        [SerializeField]
        private NavigationManager navigator;
        [SerializeField]
        private NavigationAnimationManager animator;
        [SerializeField]
		private DigicodeManager digicode;
	    [SerializeField]
		private SessionHubManager sessionHubManager;
	    [SerializeField]
		private SandboxListManager sandboxListManager;
	    [SerializeField]
	    private QuizListManager quizListManager;
        [SerializeField]
        private BookMenu bookMenu;
	    
        [Inject]
        private HubConfig hubConfig;
        [Inject]
        private StatusManager status;
        [Inject]
        private ICurriculum curriculum;
        [Inject]
        private TeacherMode teacherMode;
        [Inject]
        private ProductInfo productInfo;
        [Inject]
        private StickerPackManager stickerPackManager;
        [Inject]
        private StickerInstanceManager stickerInstanceManager;
        [Inject]
        private IInstantiator instantiator;
        [Inject]
        private HubManagerInfo hubManagerInfo;
        [Inject]
        private PedagogyManager pedagogyManager;
        [Inject]
        private StickerPackAnimationManager stickerPackGlimpseManager;

        [Header("Dependencies")]
        [SerializeField]
        private CanvasGroup group;
        [SerializeField]
        private StickerZoneButton stickerZoneButton;
        [SerializeField]
        private Text explanation;
        [SerializeField]
        private AvatarDisplay m_avatarDisplay;
	    [SerializeField]
	    private Text starAmount;

        [Header("Hub Localization")]
        [SerializeField]
        private RectTransform localizedBackgroundContainer;
        [SerializeField]
        private RectTransform localizedSessionTitleBarContainer;
        [SerializeField]
        private Animator titleBarAnimatorToRebind;

        private TeacherMode.TeacherModeEvent callbackProfMode;

        public BookMenu BookManager {
            get {
                return bookMenu;
            }
        }

        private void Start() {
            // Shared flag recording that the hub scene has been started.
            hubManagerInfo.m_SceneHubHasBeenStarted = true;

            // Zenject's instantiator is used rather than Object.Instantiate so that [Inject]
            // members on the prefab are filled in.
            var sceneryPrefab = instantiator.InstantiatePrefab(hubConfig.progressionLine);
            var sceneryTransform = sceneryPrefab.AddRectransform(localizedBackgroundContainer, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleMiddle);
            // Zeroing both offsets makes the rect's edges sit exactly on its anchors.
            sceneryTransform.offsetMax = sceneryTransform.offsetMin = Vector2.zero;
            // The progression-line prefab must carry an ISceneryLinker on its root object.
            var sceneryLinker = sceneryTransform.GetComponent<ISceneryLinker>();
            sceneryLinker.SetConfig(hubConfig);
            
            var sessionTitleBarGo = instantiator.InstantiatePrefab(hubConfig.sessionTitleBar);
            var sessionTitleBarTransform =
                sessionTitleBarGo.AddRectransform(localizedSessionTitleBarContainer, RectTransformAnchorPosition.TopMiddle, RectTransformPivotPosition.MiddleMiddle);
            sessionTitleBarTransform.name = "SessionTitleBar";
            var sessionTitleBarLinker = sessionTitleBarTransform.GetComponent<ITitleBar>();

            // The chapter title bar prefab is not instantiated here; it is only handed to the
            // session hub manager.
            var chapterTitleBarPrefab = hubConfig.chapterTitleBar;

            animator.BeginNavigation += DeactivateAllInteractable;
            animator.EndNavigation += ReactivateAllInteractable;
            // The teacher explanation text is shown only if teacher mode is active when the hub
            // starts.
            explanation.enabled = teacherMode.Active;
            InitScenery(sceneryLinker, sessionTitleBarLinker, hubConfig.startedAtLevelSprites, hubConfig.scaleTheLastLevelSprite,
                        hubConfig.scaleOfTheLastLevelSprite);
            InitPanels(hubConfig, sessionTitleBarLinker, chapterTitleBarPrefab);
            digicode.Init(sceneryLinker);

            InitStarSystem();
            InitStickers();

            m_avatarDisplay.Init(sceneryLinker);

            // Runs after the panels, star system and stickers are set up, since it may call
            // Construct methods on the panels.
            InitRestaureLastScreen();

            // A failed pedagogy load is only logged as a warning and does not stop the hub.
            if (!pedagogyManager.TryLoadPedagogies(productInfo)) {
                Debug.LogWarning("Could not load PedagogyManager!");
            }
        }

        /// <summary>
        /// Polls once per frame, at end of frame, until at least time seconds of Time.time have
        /// passed, then sets the explanation's visibility; with time 0 the loop is skipped and the
        /// change happens on the first resume.
        /// </summary>
        IEnumerator ChangeDisplayExplanationTextIn(float time, bool displayed) {
            var startTime = Time.time;
            while((Time.time - startTime) < time) {
                yield return new WaitForEndOfFrame();
            }
            explanation.enabled = displayed;
        }

        private void OnDestroy() {
            teacherMode.onTeacherModeChanged -= callbackProfMode;
        }
        
        /// <summary>
		/// Initialize the hub scenery
		/// </summary>
		private void InitScenery(
            ISceneryLinker sceneryLinker,
            ITitleBar titleBarLinker,
            System.Collections.Generic.List<Sprite> configTitleBar,
		    bool _scaleLastLevel,
		    float scaleOfTheLastLevelSprite
	    ) {
            // StartCoroutine runs the coroutine only up to its first yield, so SetupIcons and
            // Refresh below finish before the saved scroll is applied.
            StartCoroutine(ResetMainPanelPosition_Coroutine(sceneryLinker));

            // The first callback handles a chapter tap. In teacher mode a chapter index below the
            // chapter count opens directly. An index at or past that count (e.g. 5 with five
            // chapters), or any tap outside teacher mode, shows the digipad instead. The second
            // callback always opens the chapter.
            sceneryLinker.Link(chapterID =>
	        {
	            if (teacherMode.Active && chapterID < curriculum.Chapters.Count())
	            {
                    // Unlock the chapter and don't pass to the digipad
	                ChangeScreenWhenDigicodeValidated(chapterID, sceneryLinker);
                    return;
	            }
	            navigator.ShowDigipad();
	        }, chapterID => ChangeScreenWhenDigicodeValidated(chapterID, sceneryLinker) );

            sceneryLinker.SetupIcons(configTitleBar, _scaleLastLevel, scaleOfTheLastLevelSprite);
            sceneryLinker.Refresh();
            // Rebinding resets the title bar animator so that it restarts from its default state
            // after the scenery refresh.
            titleBarAnimatorToRebind.Rebind();
            titleBarLinker.Init(configTitleBar);
        }

	    /// <summary>
	    /// Moves to the started-sessions screen. In the change callback it records the scroll
	    /// position and marks the chapter as last opened, with theme and session indices reset to
	    /// 0. It then builds that chapter's session list.
	    /// </summary>
	    private void ChangeScreenWhenDigicodeValidated(int chapterID, ISceneryLinker sceneryLinker)
	    {
            // Equivalent to the user clicking on the start button
	        navigator.ChangeScreen(ScreenType.StartedSessions, -1, delegate
	        {
	            status.MainScroll = sceneryLinker.SavablePosition;

	            status.LastOpenedChapterID = chapterID;
	            status.LastOpenedThemeInChapterID = 0;
	            status.LastOpenedSessionInThemeID = 0;

	            sessionHubManager.ConstructChapter(chapterID);

	            // Stored again after ConstructChapter, so the saved value is the position read
	            // once the chapter has been built.
	            status.MainScroll = sceneryLinker.SavablePosition;
	        });
	    }

        /// <summary>
        /// Initialize all the sub-panels
        /// </summary>
        private void InitPanels(HubConfig config, ITitleBar sessionTitleBarLinker, GameObject chapterTitleBarPrefab)
	    {
	        RefreshStarAmount();

	        // navigator.ShowDigipad is passed to the session panel as a callback, together with
	        // the session title bar created in Start.
	        sessionHubManager.Initialize(config, chapterTitleBarPrefab, navigator.ShowDigipad, sessionTitleBarLinker);
	        sandboxListManager.Init(config);
	        quizListManager.Initialize(config);
            bookMenu.Init(config);
	    }

        /// <summary>
        /// re-instantiate the last hub panel useds
        /// </summary>
        private void InitRestaureLastScreen()
        {
            // Jumps to the saved screen without animation, then rebuilds its content. Session
            // screens reload the launched session and close the activity. The started-sessions
            // screen reloads the last opened chapter and closes the session. Main and
            // DefaultSandboxes close the activity, and Report needs nothing rebuilt.
            navigator.GoToScreenWithoutTransition(status.Status.hubLastScreen);
            switch(status.Status.hubLastScreen)
		    {
                case ScreenType.SessionBasic:
                case ScreenType.SessionIntermediate:
                    sessionHubManager.ConstructSession(status.Status.LaunchedSession, StatusInfo.FromPath.LikeOldPath);
                    // The flag is true only when the saved screen is SessionBasic.
                    navigator.InitSessionScreen(status.Status.hubLastScreen == ScreenType.SessionBasic);
                    status.Status.CloseActivity();
                    break;
                case ScreenType.StartedSessions:
                    sessionHubManager.ConstructChapter(status.LastOpenedChapterID);
                    status.Status.CloseSession();
                    break;
                case ScreenType.AllSessions:
                    sessionHubManager.ConstructAllSessionList();
                    break;
                case ScreenType.StartedSandboxes: 
                    sandboxListManager.ConstructStartedSandboxList();
                    break;
                case ScreenType.DefaultSandboxes:
                    sandboxListManager.ConstructDefaultSandboxList();
                    status.Status.CloseActivity();
                    break;
                case ScreenType.AllUsedQuizzesInLD:
                    quizListManager.ConstructQuizList();
                    break;
                case ScreenType.CompleteBooks:
                    bookMenu.ConstructBookList();
                    break;
                case ScreenType.Main:
                    status.Status.CloseActivity();
                    break;
                case ScreenType.Report:
                    break;
			}

		    // Save the navigation parameter when changing screen
		    navigator.ScreenChanged += newScreen => {
		        status.Status.hubLastScreen = newScreen;
                status.SaveStatus();
		    };
        }

        /// <summary>
        /// Actualize star amount
        /// </summary>
        public void RefreshStarAmount()
	    {
	        // Reads the count from the saved status.
	        RefreshStarAmount(status.Status.ActivityStarCount);
	    }

	    /// <summary>
        /// Override the star amount count
        /// </summary>
        /// <param name="stars">Stars.</param>
        public void RefreshStarAmount(int stars) 
	    {
            starAmount.text = stars.ToString();
	    }

	    /// <summary>
	    /// Writes the saved main scroll into the scenery at the end of each of the next three
	    /// frames.
	    /// </summary>
	    private IEnumerator ResetMainPanelPosition_Coroutine(ISceneryLinker sceneryLinker)
	    {
            // Don't ask me to explain why it requires yield... 
            // It clearly looks like black magic to me...
            yield return new WaitForEndOfFrame();
	        sceneryLinker.SavablePosition = status.MainScroll;

	        yield return new WaitForEndOfFrame();
	        sceneryLinker.SavablePosition = status.MainScroll;

	        yield return new WaitForEndOfFrame();
	        sceneryLinker.SavablePosition = status.MainScroll;
	    }

        /// <summary>
        /// Initialization of the star system
        /// </summary>
        private void InitStarSystem()
        {
            // Forwards the session panel's intermediate-unlock event to the navigator.
            sessionHubManager.UnlockIntermediateSessionEvent += navigator.UnlockIntermediateSession;

            // We also need to check for those variables if the user just started this application
            if (status.Status.hubLastScreen == ScreenType.SessionBasic || status.Status.hubLastScreen == ScreenType.SessionIntermediate)
            {
                sessionHubManager.CheckIntermediateAccess(status.Status, status.Status.LaunchedSession);
            }

            RefreshStarAmount();
        }

		/// <summary>
		/// Init the sticker system
		/// </summary>
		private void InitStickers(bool updateStickerPackGlimpse = true) {
			// This local is never reassigned, so the Main-screen handler below keeps using the
			// count read at startup.
			var completedActivityCount = status.Status.ActivityCompleteCount;
            var exclusions = stickerInstanceManager.Stickers;

			// The first-launch flag is cleared and saved on the first hub start.
			if (status.Status.firstLaunch) {
				status.Status.firstLaunch = false;
                status.SaveStatus();
			}

	        // Pack counts are only recomputed here when the star amount was flagged as updated or
	        // no activity has been completed. With the flag false and 3 completed activities, for
	        // example, the button is not touched until Main is shown.
	        if (status.Status.updatedStarAmount || completedActivityCount == 0) {
				status.Status.updatedStarAmount = false;
                status.SaveStatus();
	            var stickerPacksToRecollect = stickerPackManager.ObtainStickerPacksToRecollect(completedActivityCount, exclusions);
                stickerZoneButton.SetPackCount(stickerPacksToRecollect.Count());

				// We dont want to trigger an animation, if we are loading the hub due to session changes
				if (updateStickerPackGlimpse)
					stickerPackGlimpseManager.Check (completedActivityCount, exclusions);
			}
              
            // Every time Main becomes the current screen, the pack count is recomputed from the
            // values captured above.
            navigator.ScreenChanged += delegate(ScreenType newScreen) {
                if(newScreen == ScreenType.Main)
                {
                    var stickerPacksToRecollect = stickerPackManager.ObtainStickerPacksToRecollect(completedActivityCount, exclusions);
                    stickerZoneButton.SetPackCount(stickerPacksToRecollect.Count());
                }
            };
		}

        /// <summary>
        /// Navigate back from Session and go to the screen corresponding the the path.
        /// </summary>
        public void NavigateBackFromSessionAccordingToPath()
	    {
	        // From the intermediate session screen, back always leads to the basic session screen.
	        // Otherwise the saved path chooses the list to return to. Main, or any other path,
	        // clears the digicode and goes to the main screen.
	        if (status.Status.hubLastScreen == ScreenType.SessionIntermediate)
	        {
	            navigator.ChangeScreen_SessionBasic();
                return;
	        }

	        switch (status.Status.path)
			{
				case StatusInfo.FromPath.StartedSessionList:
                    navigator.ChangeScreen(ScreenType.StartedSessions, 0, delegate { sessionHubManager.ConstructChapter(status.LastOpenedChapterID); });
					break;
				case StatusInfo.FromPath.AllSessionList:
                    navigator.ChangeScreen(ScreenType.AllSessions, 0, delegate { sessionHubManager.ConstructAllSessionList(); });
					break;
				case StatusInfo.FromPath.Main:
				default:
					digicode.Clear();
					navigator.ChangeScreen_Main();
					break;
			}
	    }

        private void DeactivateAllInteractable()
        {
            group.interactable = false;
            group.blocksRaycasts = false;
        }

        private void ReactivateAllInteractable()
        {
            group.interactable = true;
            group.blocksRaycasts = true;
        }
        
	    private void Update()
	    {
	    }
    }
}

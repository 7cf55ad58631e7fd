/*
 * Builds hub cards for curriculum activities through a caller-supplied IViewInstantiator, and
 * launches the activity when a card is clicked. Each card's click callback captures the activity,
 * the screen it came from, an optional onExit action and the container, then calls Launch. Launch
 * logs analytics and dispatches on ToolType. Books open through the hub's BookManager and external
 * games through ExternalApplicationLauncher. Quizzes, sandboxes and mini games go through
 * LaunchActivity, which records the activity in the shared StatusManager, saves it and loads the
 * activity scene. Scene names come from the alias text registered in Start, so Start must run
 * before any launch.
 */
using System;
using System.Collections.Generic;
using Zenject;

using UnityEngine;
using UnityEngine.SceneManagement;

using DG.Tweening;

using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;

using TalreLin.School.Hub.ScreenCreation;
using TalreLin.School.Products;
using TalreLin.School.Utilities;
using TalreLin.Zenject.SceneContextHierarchy;

using TalreLin.Analytics;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Hub
{
    /// <summary>
    /// This class is responsible for creating activity cards and launching the activities when said cards are clicked.
    /// </summary>
    public class ActivityViewManager: MonoBehaviour
    {
        /// <summary>
        /// Text registered into the AliasMgr in Start; LaunchActivity and LaunchExternGame turn an
        /// activity name into a scene key through it.
        /// </summary>
        [SerializeField] private TextAsset sceneAlias;
        private AliasMgr alias;

        [Inject] private HubPresset hubSettings;
        [Inject] private StatusManager status;
        [Inject] private ProductEnvironmentSettings productEnvironmentSettings;

        /// <summary>
        /// Optional injection, so this stays null when no launcher is bound; LaunchExternGame then
        /// throws on the call and ends in its catch branch.
        /// </summary>
        [Inject(Optional = true)] ExternalApplicationLauncher externalApplicationLauncher;
        [Inject] HubManager hub;

        [Inject] private ISceneContextLoader sceneManager;

        [Inject]
        private IAnalytics analytics;

        void Start()
        {
            alias = new AliasMgr();
            alias.Register( sceneAlias.text );
        }

        /// <summary>
        /// Builds the full-size card for one activity and returns its RectTransform, or null for a
        /// ToolType not listed below. Quizzes and sandboxes show GetStars only when IsTrackable()
        /// is true and pass -1 otherwise. Books get no icon and no stars. Mini games and external
        /// games get -1 and no extra setup. Icons load from Resources at "ActivityIcons/" plus the
        /// activity name.
        /// </summary>
        public RectTransform InstantiateActivityCard(RectTransform container, IActivityInfo activityInfo, IViewInstantiator instantiator, StatusInfo.FromPath screenType, Action<CardConfigurator> AddMoreConfiguration = null, Action onExit = null)
        {
            RectTransform objectToCongigure = null;
            switch (activityInfo.ToolType) 
            {
                case ActivityToolType.Quiz:
                    objectToCongigure = instantiator.AddCard(container, hubSettings.quizCardPrefab, GetName(activityInfo), GetDescription(activityInfo), GetOverlay(false), Resources.Load<Sprite>("ActivityIcons/" + activityInfo.Name), activityInfo.IsTrackable() ? GetStars(activityInfo) : -1, () => { Launch(activityInfo, screenType, onExit, container); }, AddMoreConfiguration);
                    break;
                case ActivityToolType.Sandbox:
                    objectToCongigure = instantiator.AddCard(container, hubSettings.sandboxCardPrefab, GetName(activityInfo), GetDescription(activityInfo), GetOverlay(false), Resources.Load<Sprite>("ActivityIcons/" + activityInfo.Name), activityInfo.IsTrackable() ? GetStars(activityInfo) : -1, () => { Launch(activityInfo, screenType, onExit, container);}, AddMoreConfiguration);
                    break;
                case ActivityToolType.Book:
                    // For books the caller's AddMoreConfiguration is not used;
                    // BookManager.CompleteBookConfiguration finishes the card instead.
                    objectToCongigure = instantiator.AddCard(container, hubSettings.bookCardPrefab, GetName(activityInfo), GetDescription(activityInfo), GetOverlay(false), null, -1, () => { Launch(activityInfo, screenType, onExit, container);}, objectToConfigure => hub.BookManager.CompleteBookConfiguration(activityInfo, objectToConfigure));
                    break;
                case ActivityToolType.MiniGame:
                case ActivityToolType.ExternGame:
                    objectToCongigure = instantiator.AddCard(container, hubSettings.gameCardPrefab, GetName(activityInfo), GetDescription(activityInfo), GetOverlay(false), Resources.Load<Sprite>("ActivityIcons/" + activityInfo.Name), -1, ()=>{Launch(activityInfo, screenType, onExit, container);}, null);
                    break;
                default:
                    return null;
            }

            // Launch finds the card by this same name with container.Find, so changing it loses
            // the punch or shake feedback on click.
            objectToCongigure.name = activityInfo.ToString();
            return objectToCongigure;
        }

        private static string GetName(IActivityInfo info)
        {
            return HubLocalizationUtility.GetDefaultActivity(info.Name);
        }

        private static string GetDescription(IActivityInfo info)
        {
            return HubLocalizationUtility.GetActivity(info.Name, info.ConfigurationName);
        }

        /// <summary>
        /// Every caller in this class passes false, so the overlay text is empty here.
        /// </summary>
        private static string GetOverlay(bool notDownloaded)
        {
            return notDownloaded ? LegacyLocalizationManager.Get("Gym.Hub.NotDownloaded") : "";
        }

        private int GetStars(IActivityInfo info)
        {
            return status.Status.GetActivityStars(info);
        }

        /// <summary>
        /// Small cards carry no name, description or overlay. With withStar true, quizzes and
        /// sandboxes use the starred prefab, show GetStars and launch on click. With withStar false
        /// they use the starless prefab, pass -1 and get no click callback. Games always use the
        /// starless game prefab and launch on click. Any other ToolType, books included, gets a
        /// starless book card only when withStar is false, and otherwise the method returns null.
        /// </summary>
        public RectTransform InstantiateSmallActivityCard(RectTransform container, IActivityInfo activityInfo, IViewInstantiator instantiator, StatusInfo.FromPath screenType, bool withStar = true, Action<CardConfigurator> AddMoreConfiguration = null, Action onExit=null)
        {
            RectTransform objectToCongigure = null;
            switch (activityInfo.ToolType)
            {
                case ActivityToolType.Quiz:
                    objectToCongigure = instantiator.AddCard(container, withStar? hubSettings.smallQuizCardPrefab: hubSettings.smallQuizCardWithoutStarPrefab, "", "", "", Resources.Load<Sprite>("ActivityIcons/" + activityInfo.Name), withStar ? GetStars(activityInfo) : -1, withStar ? () => { Launch(activityInfo, screenType, onExit, container); } : null, AddMoreConfiguration);
                    objectToCongigure.name = activityInfo.ToString();
                    break;
                case ActivityToolType.Sandbox:
                    objectToCongigure = instantiator.AddCard(container, withStar ? hubSettings.smallSandboxCardPrefab : hubSettings.smallSandboxCardWithoutStarPrefab, "", "", "", Resources.Load<Sprite>("ActivityIcons/" + activityInfo.Name), withStar ? GetStars(activityInfo) : -1, withStar ? () => { Launch(activityInfo, screenType, onExit, container); } : null, AddMoreConfiguration);
                    objectToCongigure.name = activityInfo.ToString();
                    break;
                case ActivityToolType.MiniGame:
                case ActivityToolType.ExternGame:
                    objectToCongigure = instantiator.AddCard(container, hubSettings.smallGameCardWithoutStarPrefab, "", "", "", Resources.Load<Sprite>("ActivityIcons/" + activityInfo.Name), -1, () => { Launch(activityInfo, screenType, onExit, container); }, null);
                    objectToCongigure.name = activityInfo.ToString();
                    break;
                default:
                    if (!withStar)
                    {
                        objectToCongigure = instantiator.AddCard(container, hubSettings.smallBookCardWithoutStarPrefab, "", "", "", null, -1, null, AddMoreConfiguration);
                        objectToCongigure.name = activityInfo.ToString();
                    }
                    break;
            }
            return objectToCongigure;
        }

        /// <summary>
        /// Click handler shared by every card. activityView is null when container is null or no
        /// child has the activity's name. onExit runs before anything else. The "Launch Activity"
        /// event is logged only when no activity is already open, and a ToolType outside the five
        /// cases does nothing after it.
        /// </summary>
        private void Launch(IActivityInfo activityInfo, StatusInfo.FromPath screenType, Action onExit, Transform container)
        {
            Transform activityView = container?.Find(activityInfo.ToString());

            Debug.Log("Launching "+ activityInfo.FullyQualifiedNameWithTracking());

            if (null != onExit)
                onExit();

            if (!status.Status.InActivity)
            {
                // Achievements are joined with "|", so ["A","B"] is logged as "A|B".
                analytics.LogEvent("Launch Activity", new Dictionary<string, object>()
                {
                    {"activity_type", activityInfo.ToolType.ToString()},
                    {"activity_name", activityInfo.Name},
                    {"activity_has_achievements", activityInfo.HasAchievements()},
                    {"activity_achievements", String.Join("|", activityInfo.Achievements)},
                    {"activity_advancement_type", activityInfo.AdvancementType.ToString()},
                    {"activity_configuration", activityInfo.ConfigurationName},
                });
            }

            switch (activityInfo.ToolType)
            {
                case ActivityToolType.Book:
                    LaunchBook(activityInfo, activityView);
                    break;
                case ActivityToolType.Quiz:
                    LaunchQuiz(activityInfo, screenType, activityView);
                    break;
                case ActivityToolType.Sandbox:
                    LaunchSandbox(activityInfo, screenType, activityView);
                    break;
                case ActivityToolType.MiniGame:
                    LaunchMiniGame(activityInfo, screenType, activityView);
                    break;
                case ActivityToolType.ExternGame:
                    LaunchExternGame(activityInfo, activityView);
                    break;
            }
        }

        /// <summary>
        /// Books open inside the hub, so no activity is opened in status, nothing is saved and no
        /// scene loads.
        /// </summary>
        private void LaunchBook(IActivityInfo activityInfo, Transform activityView)
        {
            hub.BookManager.LaunchBookDisplayer(activityInfo);
            if (null != activityView)
            {
                // DOTween punch: the scale bounces by 0.3 on each axis over 0.4 seconds with 2
                // vibrations, the same feedback every successful launch uses.
                activityView.DOPunchScale(Vector3.one * 0.3f, 0.4f, 2);
            }
        }

        private void LaunchQuiz(IActivityInfo activityInfo, StatusInfo.FromPath screenType, Transform activityView)
        {
            // Set before LaunchActivity, so it stays true even when LaunchActivity drops the
            // launch because another activity is running.
            status.Status.launchedOneQuiz = true;
            LaunchActivity(activityInfo, screenType, activityView);
        }

        private void LaunchSandbox(IActivityInfo activityInfo, StatusInfo.FromPath screenType, Transform activityView)
        {
            status.Status.launchedOneSandbox = true;
            LaunchActivity(activityInfo, screenType, activityView);
        }

        private void LaunchMiniGame(IActivityInfo activityInfo, StatusInfo.FromPath screenType, Transform activityView)
        {
            LaunchActivity(activityInfo, screenType, activityView);
        }
        
        /// <summary>
        /// The alias key gets "Pro" appended in the pro environment, so an activity aliased to
        /// "Maze" launches "MazePro". Any exception from the lookup or the launch is swallowed and
        /// shown as a shake of the card instead of a punch.
        /// </summary>
        private void LaunchExternGame(IActivityInfo activityInfo, Transform activityView)
        {
            try
            {
                string sceneName = alias.GetKeyFromAlias(activityInfo.Name);
                if (productEnvironmentSettings.isPro) sceneName += "Pro";
                externalApplicationLauncher.Launch(sceneName);
                if (null != activityView)
                {
                    activityView.DOPunchScale(Vector3.one * 0.3f, 0.4f, 2);
                }
            }
            catch (Exception)
            {
                if (activityView)
                {
                    StartCoroutine(AnimationUtils.Shake(activityView, 0.8f, .15f));
                }
            }
        }

        /// <summary>
        /// Public entry, also used without a card (activityView defaults to null). Order matters
        /// here. The session opens before the activity and the status is saved before the scene
        /// load. The scene name is read back from status.Status.CurrentActivity after OpenActivity.
        /// </summary>
        public void LaunchActivity(IActivityInfo activityInfo, StatusInfo.FromPath from, Transform activityView = null)
        {
            // Only one activity may be open at a time; a second request is reported through
            // BugFix.Report and dropped without touching status.
            if (status.Status.InActivity)
            {
                BugFix.Report("ScreenViewList.LaunchActivity already in activity. Trying to launch " +
                              activityInfo.FullyQualifiedName() + " but " + status.Status.CurrentActivity.FullyQualifiedName() + " is already running. Ignoring...");
                return;
            }
            // Only these two entry paths open the activity's session first; every other path opens
            // the activity alone.
            if (from == StatusInfo.FromPath.StartedSessionList || from == StatusInfo.FromPath.AllUsedQuizzesInLDList)
            {
                status.Status.OpenSession(activityInfo.Session, from);
            }

            if (null != activityView)
            {
                activityView.DOPunchScale(Vector3.one * 0.3f, 0.4f, 2);
            }

            status.Status.OpenActivity(activityInfo, from);
            status.SaveStatus();

            // The scene key comes from the alias table for the current activity's name and is
            // loaded in LoadSceneMode.Single as a sibling scene context.
            sceneManager.LoadSceneAsync(alias.GetKeyFromAlias(status.Status.CurrentActivity.Name), LoadSceneMode.Single, LoadSceneRelationship.Sibling);
        }
    }
}

/*
 * Drives the hub's session screens: a single session (basic and intermediate activity lists plus
 * previous/next arrows), the list of started sessions, and the teacher-only list of all themes.
 * Initialize must run first. It wires four view instantiators, builds the screen builders in
 * InitScreens and hooks up the click triggers. Opening a session from a list goes through
 * navigator.ChangeScreen with a callback that calls ConstructSession and then
 * CheckIntermediateAccess. Teacher-mode changes toggle the arrows, the current-session badge and
 * the theme-list trigger.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.ScreenCreation;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class SessionHubManager : ScreenViewList
    {
        /// <summary>
        /// Define HubConfig in one place
        /// </summary>
        private HubConfig hubConfig;
        #region EditorFields

        [SerializeField]private EventTrigger sessionListTrigger;
        [SerializeField]private EventTrigger themeListTrigger;


        [Header("SessionScreen")]
        [SerializeField]private RectTransform contentBasic;
        [SerializeField]private ScrollRect contentBasicScrollRect;
        [SerializeField]private RectTransform contentIntermediate;
        [SerializeField]private ScrollRect contentIntermediateScrollRect;
        [SerializeField]private GameObject intermediateAccess;
        [SerializeField]private Button navigateLeft;
        [SerializeField]private Button navigateRight;
        [SerializeField]private Image ShowCurrentSession;
        /// <summary>
        /// ShowCurrentSession is shown only when this flag and teacher mode are both true.
        /// </summary>
        private bool displayCurrentSession = false;

        /// <summary>
        /// Lets a screen change receive the work to run once the navigation finishes.
        /// </summary>
        public delegate void CallbackWithCallBack(NavigationAnimationManager.Callback _callback);

        [Header("Sessions List")]
        [SerializeField]private RectTransform startedSessionListContainer;

        [Header("Report")]
        [SerializeField]private RectTransform reportContainer;
        [SerializeField]private ScrollRect reportScrollRect;
        [SerializeField]private Text reportTitle;
        [SerializeField]private Text reportCode;

        [Header("Themes List")]
        [SerializeField]private RectTransform themesListContainer;
        [SerializeField]private ScrollRect themesListScrollRect;


        public delegate void Callback();
        /// <summary>
        /// Raised by CheckIntermediateAccess when the intermediate activities should become
        /// available. It is public so other components can subscribe.
        /// </summary>
        public event Callback UnlockIntermediateSessionEvent;
        /// <summary>
        /// Subscribed to navigator.RelockIntermediateSession in Initialize. CheckIntermediateAccess
        /// raises it first, so each session starts out locked.
        /// </summary>
        private event Callback LockIntermediateSessionEvent;

        private event System.Action OnMagnifierRequested;
        /// <summary>
        /// InitTriggers subscribes a handler that switches to the SessionBasic screen and passes
        /// the callback on. Until then, invoking this event does nothing.
        /// </summary>
        private event CallbackWithCallBack OpenSessionListEvent;

       #endregion

        /// <summary>
        /// Makes ConstructAllSessionList build the theme list only once for the lifetime of this
        /// component.
        /// </summary>
        private bool constructedThemeList;

        private SessionScreenBuilder sessionScreenBuilder;
        private SessionScreenBuilder sessionScreenBuilderIntermediate;
        private SessionListWithSmallActivities startedSessionList;
        private ThemeList allSessionList;

        /// <summary>
        /// The session currently shown, set by ConfigureNavigationLink. The teacher-mode handler
        /// reads it to decide which arrows to show.
        /// </summary>
        private ISessionInfo session;

        /// <summary>
        /// Must be called before any Construct method. Calling it again would subscribe the events
        /// and add the click triggers a second time.
        /// </summary>
        public void Initialize(HubConfig config, GameObject _sessionListHeader,
            System.Action _OnMagnifierRequested, ITitleBar _titleBarLinker)
        {
            hubConfig = config;

            /* Related to session path*/
            LockIntermediateSessionEvent += navigator.RelockIntermediateSession;

            /* Related to last played session*/

            sessionListTrigger.gameObject.SetActive(config.displayStartedAtLevel && (status.Status.launchedOneQuiz || status.Status.launchedOneSandbox));
            themeListTrigger.gameObject.SetActive(teacherMode.Active && config.ShowProfThemes);

            this.OnMagnifierRequested += _OnMagnifierRequested;

            // The header prefab is instantiated into startedSessionListContainer, and its
            // ITitleBar then receives the started-at-level sprites.
            RectTransform sessionListHeader = instantiator.InstantiatePrefab(_sessionListHeader)
                .AddRectransform(startedSessionListContainer);
            ITitleBar sessionListHeaderTitle = sessionListHeader.GetComponent<ITitleBar>();
            sessionListHeaderTitle.Init(config.startedAtLevelSprites);

            #region TeacherActivationContent
            // Stored in the base-class field so OnDestroy can unsubscribe this exact delegate.
            addedOnProfModChange = (activated) =>
            {
                themeListTrigger.gameObject.SetActive(activated && config.ShowProfThemes);

                /*avoids error in session list   
                BUG: after activation test mode and disactivation we clean a session that does not exists yet */
                startedSessionListContainer.DestroyChildren(1);

                // session is null until a session has been opened, and the ?. then yields null, so
                // both arrows stay hidden.
                navigateLeft.gameObject.SetActive(activated && session?.GetPrevious() != null);
                navigateRight.gameObject.SetActive(activated && session?.GetNext() != null);
                ShowCurrentSession.gameObject.SetActive(displayCurrentSession && activated);
            };

            teacherMode.onTeacherModeChanged += addedOnProfModChange;
            #endregion


            IViewInstantiator viewSessionStandard = new SimpleViewInstantiator();
            IViewInstantiator viewSessionIntermediate = new SimpleViewInstantiator();

            IViewInstantiator viewStartedSessionList = new HierarchicalViewInstantiator(true);
            IViewInstantiator viewAllSessionList = new HierarchicalViewInstantiator(true);

            // Only the basic session view and the started-session list get a title bar; the other
            // two views receive null.
            viewSessionStandard.Init(instantiator, contentBasic, contentBasicScrollRect, _titleBarLinker);
            viewSessionIntermediate.Init(instantiator, contentIntermediate, contentIntermediateScrollRect, null);
            viewStartedSessionList.Init(instantiator, startedSessionListContainer, startedSessionListScrollRect, sessionListHeaderTitle);
            viewAllSessionList.Init(instantiator, themesListContainer, themesListScrollRect, null);

            InitScreens(
                viewSessionStandard,
                viewSessionIntermediate,
                viewStartedSessionList,
                viewAllSessionList,
                config
            );
        }

        private void InitScreens(
                IViewInstantiator sessionBasic,
                IViewInstantiator sessionIntermediate,
                IViewInstantiator startedSessionList,
                IViewInstantiator allSessionList,
                HubConfig config
            )
        {
            sessionScreenBuilder = new SessionScreenBuilder(activityManager, sessionBasic, settings, StatusInfo.FromPath.LikeOldPath);
            sessionScreenBuilderIntermediate = new SessionScreenBuilder(activityManager, sessionIntermediate, settings, StatusInfo.FromPath.LikeOldPath);
            // After the path come a callback that stores the current scroll position in
            // status.AllSessionListScroll (ConstructAllSessionList restores it), a factory that
            // gives each session its click action, and the theme toggle accessors.
            this.allSessionList = new ThemeList(activityManager, allSessionList, settings, hubConfig, StatusInfo.FromPath.AllSessionList, () =>
            {
                status.AllSessionListScroll = themesListScrollRect.verticalNormalizedPosition;
            },
                sessionInfo =>
                {
                    // Returns a click handler instead of running it, so navigation starts only
                    // when the entry is clicked.
                    return () =>
                    {
                        OpenSessionListEvent?.Invoke(() =>
                            {
                                ConstructSession(sessionInfo, StatusInfo.FromPath.AllSessionList);
                                CheckIntermediateAccess(status.Status, sessionInfo);
                            }
                        );
                    };
                }, status.ToggleTheme, status.GetToggleThemeState
            );
            // Takes the same kinds of arguments as the theme list, plus a hook that adjusts each
            // session entry's labels and teacherMode.
            this.startedSessionList = new SessionListWithSmallActivities(activityManager, startedSessionList, settings, StatusInfo.FromPath.StartedSessionList,
            () =>
            {
                status.StartedSessionListScroll = startedSessionListScrollRect.verticalNormalizedPosition;
            },
            (sessionTrans, sessionInfo) =>
            {
                if (teacherMode.Active && config.displayBothNamesInSessionList) // if both session name are displayed
                {
                    // The child path assumes the entry prefab's hierarchy. With both names on, the
                    // label at child 0 → child 2 gets the human name.
                    sessionTrans.GetChild(0).GetChild(2).GetComponent<Text>().text = sessionInfo.GetHumanName(hubConfig);
                }
                // When children should not see numbering from the beginning, the label at index 2
                // is hidden and the label at index 0 shows the human name instead.
                if (!config.childrenSeeSessionNumberFromBeginning)
                {
                    sessionTrans.GetChild(0).GetChild(2).gameObject.SetActive(false);
                    sessionTrans.GetChild(0).GetChild(0).GetComponent<Text>().text = sessionInfo.GetHumanName(hubConfig);
                }

            },
            (isHidden, sessionInfo) =>
            {
                // Visible sessions open the session screen. Hidden sessions get the magnifier
                // action passed to Initialize instead.
                if (!isHidden)
                {
                    return () => { OpenSessionListEvent?.Invoke(()=> {
                        ConstructSession(sessionInfo, StatusInfo.FromPath.StartedSessionList);
                        CheckIntermediateAccess(status.Status, sessionInfo);
                    } );  };
                }
                return OnMagnifierRequested;
            }, teacherMode);
            InitTriggers();
        }

        private void InitTriggers()
        {
            // Clicking navigates to StartedSessions and rebuilds that list through
            // ConstructAllSessionListAccording as the change callback.
            EventTrigger.Entry sessionListEntry = new EventTrigger.Entry();
            sessionListEntry.eventID = EventTriggerType.PointerClick;
            sessionListEntry.callback.AddListener((data) => navigator.ChangeScreen(ScreenType.StartedSessions, -1, ConstructAllSessionListAccording));
            sessionListTrigger.triggers.Add(sessionListEntry);

            EventTrigger.Entry themeListEntry = new EventTrigger.Entry();
            themeListEntry.eventID = EventTriggerType.PointerClick;

            // The all-sessions list is built on the first visit only, because
            // ConstructAllSessionList returns early on later calls.
            themeListEntry.callback.AddListener((data) => navigator.ChangeScreen(ScreenType.AllSessions, -1, ConstructAllSessionList));
            themeListTrigger.triggers.Add(themeListEntry);

            OpenSessionListEvent += (_callback) =>
            {
                navigator.ChangeScreen(ScreenType.SessionBasic, -1, _callback);
            };
        }

        /// <summary>
        /// Fills both halves of the session screen for the given session. Callers follow it with
        /// CheckIntermediateAccess.
        /// </summary>
        public void ConstructSession(ISessionInfo session, StatusInfo.FromPath _path)
        {
            ConfigureNavigationLink(session);
            // LikeOldPath means keep the path already recorded in status. The arrow buttons pass
            // it so moving between sessions does not change how the session was reached.
            if (Equals(_path, StatusInfo.FromPath.LikeOldPath))
            {
                _path = status.Status.path;
            }
            status.Status.OpenSession(session, _path);
            sessionScreenBuilder.ViewInstantiator.RefreshTitle(session.Theme.Chapter.Index, session.Theme.Index, session.Index);
            //Init UI
            sessionScreenBuilder.Initialize(session);
            // Book activities appear in the basic list only in teacher mode; the intermediate list
            // always takes every intermediate activity.
            sessionScreenBuilderIntermediate.Initialize(session);

            //common
            sessionScreenBuilder.Create(teacherMode.Active ?
                session.Activities.Where(a => a.AdvancementType == ActivityAdvancementType.Basic) :
                session.Activities.Where(a => a.AdvancementType == ActivityAdvancementType.Basic).Where(info => info.ToolType != ActivityToolType.Book));

            sessionScreenBuilderIntermediate.Create(
                session.Activities.Where(a => a.AdvancementType == ActivityAdvancementType.Intermediate)
            );
            // Waits one frame so both lists have their new content, then scrolls them to the top
            // (1 is the top in normalized position).
            StartCoroutine(ScrollUpInSessionAtEndOfFrame(contentBasicScrollRect.GetComponent<ScrollRect>(), contentIntermediateScrollRect.GetComponent<ScrollRect>()));
        }

        /// <summary>
        /// Always relocks and refreshes the star count first, then returns early if status reports
        /// no open session. The intermediate access object is shown only when the session has
        /// intermediate activities: trackable ones in teacher mode, all of them otherwise.
        /// </summary>
        public void CheckIntermediateAccess(StatusInfo status, ISessionInfo session)
        {
            LockIntermediateSessionEvent?.Invoke();
            hubManager.RefreshStarAmount();

            if(!status.InSession) { return; }


            int sessionIntermediateActivityCount = (teacherMode.Active ? session.GetTrackableIntermediateActivities() : session.GetIntermediateActivities()).Count();
            intermediateAccess.SetActive(sessionIntermediateActivityCount > 0);

            if ((sessionIntermediateActivityCount > 0) && UnlockIntermediateSessionEvent != null)
            {
                // For example, with 4 trackable basic activities, 4 stars unlock and 3 do not,
                // unless teacher mode is on. Nothing fires when the event has no subscriber.
                if (status.CurrentSessionStarSum >= session.GetTrackableBasicActivities().Count() || teacherMode.Active)
                {
                    UnlockIntermediateSessionEvent.Invoke();
                }
            }
        }
        /* bottom right left*/
        private void ConfigureNavigationLink(ISessionInfo sessionInfo)
        {
            // Stored so the teacher-mode handler can check which neighbours exist.
            session = sessionInfo;
            // Old listeners are removed so repeated calls don't stack handlers on the arrows.
            navigateLeft.onClick.RemoveAllListeners();
            ISessionInfo previousSession = sessionInfo.GetPrevious();
            if (previousSession != null)
            {
                // The arrow is shown only for teachers, but its label and listener are always set,
                // so turning teacher mode on later shows a working button.
                navigateLeft.gameObject.SetActive(teacherMode.Active);
                navigateLeft.transform.GetChild(0).GetComponent<Text>().text = previousSession.GetHumanName(hubConfig);
                navigateLeft.onClick.AddListener(() =>
                {
                    // LikeOldPath keeps the path the current session was opened from.
                    ConstructSession(previousSession, StatusInfo.FromPath.LikeOldPath);
                    CheckIntermediateAccess(status.Status, previousSession);
                });
            }
            else
            {
                navigateLeft.gameObject.SetActive(false);
            }

            navigateRight.onClick.RemoveAllListeners();
            ISessionInfo nextSession = sessionInfo.GetNext();
            if (nextSession != null)
            {
                navigateRight.gameObject.SetActive(teacherMode.Active);
                navigateRight.transform.GetChild(0).GetComponent<Text>().text = nextSession.GetHumanName(hubConfig);
                navigateRight.onClick.AddListener(() =>
                {
                    ConstructSession(nextSession, StatusInfo.FromPath.LikeOldPath);
                    CheckIntermediateAccess(status.Status, nextSession);
                });
            }
            else
            {
                navigateRight.gameObject.SetActive(false);
            }

            // The badge's text is always updated, even while the badge is hidden.
            ShowCurrentSession.gameObject.SetActive(displayCurrentSession && teacherMode.Active);
            ShowCurrentSession.transform.GetChild(0).GetComponent<Text>().text = sessionInfo.GetHumanName(hubConfig);
        }

        /// <summary>
        /// Used by SessionList, when coming from another screen.
        /// Constructs SessioList wiht startedAt Level
        /// </summary>
        public void ConstructAllSessionListAccording()
        {
            // Builds one ThemeAggregatedInfo per theme across every chapter, in curriculum order.
            // It uses default tracking, so books do not count as stars here.
            List<ThemeAggregatedInfo> listTheme = new List<ThemeAggregatedInfo>();

            //construct session lists button
            foreach (IChapterInfo chapter in curriculum.Chapters)
            {
                foreach(IThemeInfo theme in chapter.Themes)
                {
                    ThemeAggregatedInfo themeAggregatedInfo = new ThemeAggregatedInfo(theme.Name.GetTheme(), theme.GetIndexPath(hubConfig), theme.RootIndex);

                    foreach (ISessionInfo session in theme.Sessions)
                    {
                        themeAggregatedInfo.aggregatedSessions.Add(new SessionAggregatedInfo(session, status.Status, progressionStatusManager));
                    }

                    listTheme.Add(themeAggregatedInfo);
                }
            }
            startedSessionList.Create(listTheme);

            // Puts back the scroll position saved when the user last left this list.
            StartCoroutine(UpdateResizingAtEndOfFrame(startedSessionListContainer.gameObject, startedSessionListScrollRect, status.StartedSessionListScroll));
        }

        ///<param name=chapterId>chapterId to display int.Maxvalue for the last one</param>
        public void ConstructChapter(int chapterId)
        {
            // int.MaxValue selects the last chapter and leaves the title unchanged. Any other
            // value refreshes the title and is used directly as the index, for example 2 →
            // Chapters[2].
            if (!chapterId.Equals(int.MaxValue))
            {
                startedSessionList.ViewInstantiator.RefreshTitle(chapterId, 0, 0);
            }
            else
            {
                chapterId = curriculum.Chapters.Count() - 1;
            }

            List<ThemeAggregatedInfo> listTheme = new List<ThemeAggregatedInfo>();

            foreach (IThemeInfo theme in curriculum.Chapters[chapterId].Themes)
            {
                //Construct themes of there correct chapter

                ThemeAggregatedInfo themeAggregatedInfo = new ThemeAggregatedInfo(theme.Name.GetTheme(), theme.GetIndexPath(hubConfig), theme.RootIndex);

                foreach (ISessionInfo session in theme.Sessions)
                {
                    themeAggregatedInfo.aggregatedSessions.Add(new SessionAggregatedInfo(session, status.Status, progressionStatusManager));
                }

                listTheme.Add(themeAggregatedInfo);
            }

            startedSessionList.Create(listTheme);

            StartCoroutine(UpdateResizingAtEndOfFrame(startedSessionListContainer.gameObject, startedSessionListScrollRect, status.StartedSessionListScroll));
            // Forces an immediate layout pass as well as the deferred refresh started above.
            LayoutRebuilder.ForceRebuildLayoutImmediate(startedSessionListContainer);
        }

        public void ConstructAllSessionList()
        {
            // Later visits keep the entries from the first build, so status changes made after
            // that build are not shown here.
            if (constructedThemeList) { return; }

            constructedThemeList = true;

            List<ThemeAggregatedInfo> listTheme = new List<ThemeAggregatedInfo>();
            //construct of every theme
            foreach (IChapterInfo chapter in curriculum.Chapters)
            {
                foreach (IThemeInfo theme in chapter.Themes)
                {
                    ThemeAggregatedInfo themeAggregatedInfo = new ThemeAggregatedInfo(theme.Name.GetTheme(), theme.GetIndexPath(hubConfig), theme.RootIndex);
                    foreach (ISessionInfo session in theme.Sessions)
                    {
                        // AlsoBooks counts Book activities as trackable in this list, which is
                        // reached only through the teacher-mode theme trigger.
                        themeAggregatedInfo.aggregatedSessions.Add(new SessionAggregatedInfo(session, status.Status, progressionStatusManager, SessionAggregatedInfo.TrackingMode.AlsoBooks));
                    }
                    listTheme.Add(themeAggregatedInfo);
                }
            }
            allSessionList.Create(listTheme);
            StartCoroutine(UpdateResizingAtEndOfFrame(themesListContainer.gameObject, themesListScrollRect, status.AllSessionListScroll));
        }

        /// <summary>
        /// Static, so it works only on the scroll views it is given.
        /// </summary>
        static IEnumerator ScrollUpInSessionAtEndOfFrame(ScrollRect scrollBasic, ScrollRect scrollIntermediate)
        {
            yield return new WaitForEndOfFrame();
            float _value = 1.0f;
            scrollBasic.verticalNormalizedPosition = _value;
            scrollIntermediate.verticalNormalizedPosition = _value;
        }
    }
}

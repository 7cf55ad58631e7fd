/*
 * Drives the hub's screen navigation. Each public entry point picks a target ScreenType, logs it
 * through the injected analytics, and dispatches on the pair of current screen and target to a
 * NavigationAnimationManager transition. That transition's callbacks swap the active screen
 * GameObject, run the caller's Load callback and raise ScreenChanged. m_oldScreen is the state all
 * dispatchers share: each reads it as the source screen, and ChangeScreen overwrites it with the
 * target as soon as the transition starts, before its callbacks run. A pair with no transition
 * throws NavigationException, while GoToScreenWithoutTransition snaps to any screen at once. The
 * session screen switches between a basic and an intermediate panel by sliding.
 */
using System.Collections.Generic;
using System;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Hub.Navigation
{
    /// <summary>
    /// MonoBehaviour holding scene references to every hub screen and to the elements used as zoom
    /// targets. It relies on Zenject filling analytics before ChangeScreen or ShowDigipad is
    /// called, because both use it without a null check.
    /// </summary>
    public class NavigationManager : MonoBehaviour
    {
        //Injections
        [Inject]
        private IAnalytics analytics;
        
        public delegate void ScreenChangeEventType(ScreenType newScreen);
        /// <summary>
        /// Raised synchronously by GoToScreenWithoutTransition, and from the callbacks of every
        /// animated transition after the old screen is hidden, the new one activated and the
        /// caller's Load has run. Handlers receive the screen being shown.
        /// </summary>
        public event ScreenChangeEventType ScreenChanged;

        //Variables
        [Header("Parameters")]
        [SerializeField]
        private bool interactionEnabled = true;     //Boolean to enable navigation
        /// <summary>
        /// Despite its name, this holds the screen most recently navigated to. Each ChangeTo*
        /// helper reads it as the source of the transition. Before any navigation call it is
        /// default(ScreenType).
        /// </summary>
        private ScreenType m_oldScreen;             //Old navigation screen

        //Transitions
        [SerializeField]
        private NavigationAnimationManager m_animator; //Animator manager

        [Header("Screens")]
        //Screens displayed in Navigation Manager
        [SerializeField]
        private GameObject m_mainScreen;
        /// <summary>
        /// GoToScreenWithoutTransition leaves at most one of these screen objects active, and
        /// m_sessionScreen serves both SessionBasic and SessionIntermediate.
        /// </summary>
        [SerializeField]
        private GameObject m_sessionListScreen;
        [SerializeField]
        private GameObject m_themeListScreen;
        [SerializeField]
        private GameObject m_sandboxListScreen;
        [SerializeField]
        private GameObject m_sandboxProfListScreen;
        [SerializeField]
        private GameObject m_quizListScreen;
        [SerializeField]
        private GameObject m_sessionScreen;
        [SerializeField]
        private GameObject m_bookListScreen;
        [SerializeField]
        private GameObject m_reportScreen;


        //Screen elements to zoom/dezoom
         [Header("Elements")]
        [SerializeField]
        private RectTransform m_toFreeZone;         //ZOOM : To Main : Back to Freezone desktop
        /// <summary>
        /// ChangeToMainScreen uses these m_to* elements as zoom-out centres:
        /// ComputeCenterOfElementInScreenCoord turns each one's rect inside its parent into a
        /// screen point.
        /// </summary>
        [SerializeField]
        private RectTransform m_toSessionQuery;     //ZOOM : To Main : Back to session query
        [SerializeField]
        private RectTransform m_toSessionList;      //ZOOM : To Main : Back to session list
        [SerializeField]
        private RectTransform m_toThemeList;        //ZOOM : To Main : Back to theme list
        [SerializeField]
        private RectTransform m_toSandboxList;      //ZOOM : To Main : Back to sandbox list
        [SerializeField]
        private RectTransform m_toQuizList;         //ZOOM : To Main : Back to quiz list
        [SerializeField]
        private RectTransform m_toBasicSession;     //ZOOM : To Session Basic
        [SerializeField]
        private RectTransform m_toBookList;         //ZOOM : To Main : Back to book list
        [SerializeField]
        private RectTransform m_toGameList;         //ZOOM : To Main : Back to game list

        /// <summary>
        /// Basic and intermediate content panels of the session screen. SetDisplaySessionState
        /// keeps exactly one of the two active, and the slide transitions move between them.
        /// </summary>
        [SerializeField]
        private RectTransform m_basicSessionContent;            //SLIDE : To Advanced
        [SerializeField]
        private RectTransform m_intermediateSessionContent;     //SLIDE : To Session Basic
        /// <summary>
        /// Its first child is shown when the intermediate part is unlocked and its second child
        /// when it is locked. It therefore needs at least two children, because GetChild throws for
        /// an index past the last child.
        /// </summary>
        [SerializeField] 
        private RectTransform m_sessionDown;                    //TURN : From Tag A to Tag B
        [SerializeField]
        private RectTransform m_sessionUpOrReturn;              //TURN : From Tag B to Tag A
        [SerializeField]
        private RectTransform m_sessionTitleBar;                //SCROLL : Reset to appropriate position

        /// <summary>
        /// Scroll views of the basic and intermediate panels. verticalNormalizedPosition is 1 at
        /// the top and 0 at the bottom, and it sets the length of the scroll that runs before each
        /// slide.
        /// </summary>
        [SerializeField]
        private ScrollRect m_scrollBasic;
        [SerializeField]
        private ScrollRect m_scrollAdvanced;

        /// <summary>
        /// Its "Intermediate" bool is raised when sliding to the intermediate panel and lowered
        /// when sliding back to the basic one.
        /// </summary>
        [SerializeField]
        private Animator m_sessionTitleAnimator;

        /// <summary>
        /// Animator whose "Displayed" bool is switched by ShowDigipad and HideDigipad.
        /// </summary>
        [SerializeField]
        private Animator m_digipadShower;

        //Others
        private RectTransform[] m_freezoneDesktopContent;    //Freezone desktop contents
        /// <summary>
        /// Read by CurrentDesktopIndex, and substituted by ChangeScreen whenever a caller passes -1
        /// for the desktop.
        /// </summary>
        private int m_oldFreezoneDesktop;   //Old Freezone desktop
        /// <summary>
        /// Set and cleared only by UnlockIntermediateSession and RelockIntermediateSession.
        /// SetDisplaySessionState reads it on every refresh, so the lock indicator survives screen
        /// changes.
        /// </summary>
        private bool m_advanceUnlocked;     //Advance session is unlocked
        public int CurrentDesktopIndex { get { return m_oldFreezoneDesktop; } }

        /// <summary>
        /// Reports the target of the last navigation call even while its transition is still
        /// playing, because ChangeScreen stores the target before the callbacks run.
        /// </summary>
        public ScreenType CurrentScreen { get { return m_oldScreen; } }
        /// <summary>
        /// Forwards m_animator's Animating flag, which covers transitions started by any of the
        /// navigation methods.
        /// </summary>
        public bool Animating { get { return m_animator.Animating; } }

        
        /// <summary>
        /// Change Screen with selected navigation screen
        /// NO TRANSITION
        /// </summary>
        /// <param name="_screen"></param>
        /// <param name="_freezoneDesktop"></param>
        public void GoToScreenWithoutTransition(ScreenType _screen, int _freezoneDesktop = -1)
        {
            //Display/Hide screens
            m_mainScreen.SetActive(_screen == ScreenType.Main);
            // Each SetActive compares against one ScreenType, so only the matching screen ends
            // active. A ScreenType with no object here leaves every screen hidden. Unlike
            // ChangeScreen, this checks no source/target pair, logs nothing and never throws, so
            // it can place the hub on any screen.
            m_sessionListScreen.SetActive(_screen == ScreenType.StartedSessions);
            m_themeListScreen.SetActive(_screen == ScreenType.AllSessions);
            m_sandboxListScreen.SetActive(_screen == ScreenType.StartedSandboxes);
            m_sandboxProfListScreen.SetActive(_screen == ScreenType.DefaultSandboxes);
            m_quizListScreen.SetActive(_screen == ScreenType.AllUsedQuizzesInLD);
            m_bookListScreen.SetActive(_screen == ScreenType.CompleteBooks);
            m_reportScreen.SetActive(_screen == ScreenType.Report);

            //Session 
            m_sessionScreen.SetActive(_screen == ScreenType.SessionBasic || _screen == ScreenType.SessionIntermediate);
			// For the session types, the basic panel is shown for SessionBasic and the
			// intermediate panel for SessionIntermediate. SetDisplaySessionState also refreshes
			// the lock indicator from m_advanceUnlocked.
			if(_screen == ScreenType.SessionBasic || _screen == ScreenType.SessionIntermediate)
			{
				SetDisplaySessionState(_screen == ScreenType.SessionBasic);
			}

            // Listeners run here before m_oldScreen is updated, so a handler reading CurrentScreen
            // still gets the previous screen.
            if(ScreenChanged != null) ScreenChanged(_screen); //Notify screenChange

            m_oldScreen = _screen;
        }

        /// <summary>
        /// Shortcut for changing to main screen
        /// </summary>
        public void ChangeScreen_Main()
        {
            // Navigates to Main with a Load callback that ChangeToMainScreen runs after the swap.
            // It zeroes the main screen rect's offsets so its edges sit exactly on its anchors,
            // and sets its local Z to 0.
            ChangeScreen(ScreenType.Main, -1, delegate ()
            {
                RectTransform rt = this.m_mainScreen.transform as RectTransform;
                rt.offsetMax = rt.offsetMin = Vector2.zero;
                rt.SetLocalZ(0);
            });
        }

        public void ShowDigipad()
        {
            // Logs the same "Display Hub Screen" event as ChangeScreen, with "Digipad" as
            // screen_name. Showing it leaves CurrentScreen and the active screens untouched.
            analytics.LogEvent("Display Hub Screen", new Dictionary<string, object> () { { "screen_name", "Digipad" } });
            m_digipadShower.SetBool("Displayed", true);
        }

        public void HideDigipad()
        {
            // Hiding logs no analytics event and, like showing, does not touch CurrentScreen.
            m_digipadShower.SetBool("Displayed", false);
        }

        /// <summary>
        /// Shortcut for changing to session basic
        /// </summary>
        public void ChangeScreen_SessionBasic()
        {
            // The scroll length scales with the distance left to the top. At
            // verticalNormalizedPosition 0.25 it is 0.2 * 0.75 = 0.15, a view already at the top
            // (1) gives 0, and the full range gives 0.2.
            float transitionLength = 0.2f * (1-m_scrollAdvanced.verticalNormalizedPosition);
            // The same length goes to the animator through SetLengthRedux before the scroll
            // starts. The Load closure passed below sets it back to 0.
            m_animator.SetLengthRedux(transitionLength);
            // ChangeScreen is only called from the callback given to Scroll, whose target here is
            // 1, the top of the intermediate view.
            StartCoroutine(m_animator.Scroll(m_scrollAdvanced, 1f, transitionLength, true, delegate ()
            {
                ChangeScreen(ScreenType.SessionBasic, -1, delegate()
                {
                    m_animator.SetLengthRedux(0);
                });
            }));
        }

        /// <summary>
        /// Shortcut for changing to session intermediate
        /// </summary>
        public void ChangeScreen_SessionAdvanced()
        {
            // Mirror of ChangeScreen_SessionBasic: the basic view scrolls to its bottom (0) first.
            // The length is 0.2 times the distance still to go, so position 0.6 gives 0.12 and a
            // view already at the bottom gives 0.
            float transitionLength = 0.2f * m_scrollBasic.verticalNormalizedPosition;
            m_animator.SetLengthRedux(transitionLength);
            // The switch to SessionIntermediate is requested from the callback given to Scroll, so
            // the slide follows the scroll rather than overlapping it.
            StartCoroutine(m_animator.Scroll(m_scrollBasic, 0f, transitionLength, true, delegate ()
            {
                ChangeScreen(ScreenType.SessionIntermediate, -1, delegate()
                {
                    m_animator.SetLengthRedux(0);
                });
            }));
        }

        /// <summary>
        /// Shortcut for changing to session list
        /// </summary>
        public void ChangeScreen_SessionList()
        {
            // Only Main and SessionBasic have a transition to StartedSessions, so from any other
            // screen this throws NavigationException.
            ChangeScreen(ScreenType.StartedSessions);
        }

        public void ChangeScreen_QuizList()
        {
            // Only Main has a transition to the quiz list, so ChangeScreen throws from any other
            // current screen.
            ChangeScreen(ScreenType.AllUsedQuizzesInLD);
        }

        /// <summary>
        /// Shortcut for changing to theme list
        /// </summary>
        public void ChangeScreen_ThemeList()
        {
            // Reachable from Main or SessionBasic; from any other screen ChangeScreen throws.
            ChangeScreen(ScreenType.AllSessions);
        }

        /// <summary>
        /// Shortcut for changing to book list
        /// </summary>
        public void ChangeScreen_BookList()
        {
            // Only Main leads to the book list; from anywhere else ChangeScreen throws.
            ChangeScreen(ScreenType.CompleteBooks);
        }

        /// <summary>
        /// Shortcut for changing to profil menu
        /// </summary>
        public void ChangeScreen_ReturnToProfil()
        {
            // Fades in white and, from the callback in the last argument, loads the "MainMenu"
            // scene, which replaces the loaded scene. It bypasses ChangeScreen, so no analytics
            // event is logged and CurrentScreen keeps its value.
            m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn }, null, null, Color.white, new Vector2(), null, null, delegate ()
            {
                SceneManager.LoadScene("MainMenu");
            });
        }

        /// <summary>
        /// Change Screen with selected navigation screen
        /// </summary>
        /// <param name="_newScreen"></param>
        /// <param name="_freezoneDesktop"></param>
        public void ChangeScreen(ScreenType _newScreen, int _freezoneDesktop = -1, NavigationAnimationManager.Callback Load = null, bool _forceFreezone = false)
        {
            // The event is logged before the pair is checked, so a request that then throws is
            // still recorded under the target's name.
            analytics.LogEvent("Display Hub Screen", new Dictionary<string, object> () { { "screen_name", _newScreen.ToString() } });

            // Each ChangeTo* helper returns false when it has started a transition from the
            // current source and true when it has none. A target missing from the switch also
            // leaves this true, so it throws too.
            bool raiseDefaultError = true;
            // -1 stands for the current desktop, so m_oldFreezoneDesktop is substituted.
            if (_freezoneDesktop == -1) _freezoneDesktop = m_oldFreezoneDesktop;

            // Allowed pairs: Main leads to every list screen, to SessionBasic and to Report.
            // StartedSessions leads to Main, SessionBasic and Report, and AllSessions to Main and
            // SessionBasic. SessionBasic leads to Main, SessionIntermediate, StartedSessions and
            // AllSessions, and SessionIntermediate only to SessionBasic. The sandbox, quiz, book
            // and report screens lead only to Main. Requesting the current screen again always
            // throws.
            switch (_newScreen)
            {
                case (ScreenType.Main):
                    raiseDefaultError = ChangeToMainScreen(Load);
                    break;
                case (ScreenType.SessionBasic):
                    raiseDefaultError = ChangeToSessionBasicScreen(Load);
                    break;
                case (ScreenType.SessionIntermediate):
                    raiseDefaultError = ChangeToSessionIntermediateScreen();
                    break;
                case (ScreenType.StartedSessions):
                    raiseDefaultError = ChangeToSessionListScreen(Load);
                    break;
                case (ScreenType.AllSessions):
                    raiseDefaultError = ChangeToThemeListScreen(Load);
                    break;
                case (ScreenType.StartedSandboxes):
                    raiseDefaultError = ChangeToSandboxListScreen(Load);
                    break;
                case (ScreenType.DefaultSandboxes):
                    raiseDefaultError = ChangeToSandboxProfListScreen(Load);
                    break;
                case (ScreenType.AllUsedQuizzesInLD):
                    raiseDefaultError = ChangeToQuizListScreen(Load);
                    break;
                case (ScreenType.CompleteBooks):
                    raiseDefaultError = ChangeToBookListScreen(Load);
                    break;
                case (ScreenType.Report):
                    raiseDefaultError = ChangeToReportScreen(Load);
                    break;
            }

            // Thrown after the analytics event but before m_oldScreen changes, so whoever catches
            // it still sees the source screen in CurrentScreen.
            if (raiseDefaultError) throw new NavigationException(m_oldScreen, _newScreen);

            // Stored at once, while the transition may still be running, so the next call
            // dispatches from this target even if the animation has not finished.
            m_oldScreen = _newScreen;
        }

        /// <summary>
        /// Navigation Manager to disable of enable NM transiotions states 
        /// </summary>
        /// <param name="enabled">enable states animation if true, else disabled.</param>
        public void SetInteractionEnabled(bool enabled)
        {
            interactionEnabled = enabled;
        }

        /// <summary>
        /// Every branch fades in white while zooming out towards the centre of the element that
        /// stands for the screen being left. Its callback then hides that screen, shows Main, runs
        /// Load and raises ScreenChanged(Main). Main itself and SessionIntermediate fall to default
        /// and make ChangeScreen throw.
        /// </summary>
        private bool ChangeToMainScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.SessionBasic):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut }, 
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toSessionQuery, ((m_toSessionQuery.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] {  () => 
                                             {
                                                 // This runs only when the animator invokes the
                                                 // callback, so Load and listeners already see Main
                                                 // active and the session screen inactive.
                                                 m_sessionScreen.SetActive(false);
                                                 m_mainScreen.SetActive(true);
                                                 if (Load != null) Load();
                                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                                             }});
                    return false;
                // Leaving the started-session list zooms out towards m_toSessionList, the element
                // from which that list is entered on Main.
                case (ScreenType.StartedSessions):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toSessionList, ((m_toSessionList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_sessionListScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                case (ScreenType.StartedSandboxes):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toSandboxList, ((m_toSandboxList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_sandboxListScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                // The default-sandbox list zooms out towards the same m_toSandboxList element as
                // the started-sandbox list.
                case (ScreenType.DefaultSandboxes):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toSandboxList, ((m_toSandboxList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_sandboxProfListScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                case (ScreenType.AllUsedQuizzesInLD):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toQuizList, ((m_toQuizList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_quizListScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                case (ScreenType.AllSessions):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toThemeList, ((m_toThemeList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_themeListScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                case (ScreenType.CompleteBooks):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toBookList, ((m_toBookList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_bookListScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                case ScreenType.Report:
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.ZoomOut },
                                             null, null, Color.white, ComputeCenterOfElementInScreenCoord(m_toSessionQuery, ((m_toThemeList.parent as RectTransform).rect)), null, new NavigationAnimationManager.Callback[] { () =>
                    {
                        m_reportScreen.SetActive(false);
                        m_mainScreen.SetActive(true);
                        if (Load != null) Load();
                        if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Main);
                    }});
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// From Main, StartedSessions and AllSessions it zooms in at Input.mousePosition, the
        /// pointer position in screen pixels when ChangeScreen runs. It then swaps in the session
        /// screen on its basic panel, scrolled to the top (1). From SessionIntermediate it slides
        /// between the two panels of the session screen that is already visible instead.
        /// </summary>
        private bool ChangeToSessionBasicScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_mainScreen.SetActive(false);
                                                m_sessionScreen.SetActive(true);
                                                SetDisplaySessionState(true);
                                                m_scrollBasic.verticalNormalizedPosition = 1f;
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.SessionBasic);
                                             }});
                    return false;
                case (ScreenType.StartedSessions):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_sessionListScreen.SetActive(false);
                                                m_sessionScreen.SetActive(true);
                                                SetDisplaySessionState(true);
                                                m_scrollBasic.verticalNormalizedPosition = 1f;
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.SessionBasic);
                                            }});
                    return false;
                case (ScreenType.AllSessions):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_themeListScreen.SetActive(false);
                                                m_sessionScreen.SetActive(true);
                                                SetDisplaySessionState(true);
                                                m_scrollBasic.verticalNormalizedPosition = 1f;
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.SessionBasic);
                                            }});
                    return false;
                case (ScreenType.SessionIntermediate):
                    // Intermediate-to-basic slide. The callback before null activates the basic
                    // panel with its scroll at the bottom (0), while ChangeScreen_SessionBasic has
                    // already scrolled the intermediate view to its top. The callback after null
                    // runs SetDisplaySessionState(true), which hides the intermediate panel, and
                    // raises ScreenChanged. This path calls no Load.
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.SlideToUp }, 
                                             m_intermediateSessionContent, m_basicSessionContent, default(Color), new Vector2(), () => 
                                             {
                                                m_basicSessionContent.gameObject.SetActive(true);
                                                m_scrollBasic.verticalNormalizedPosition = 0;
                                             }, null, () => 
                                             {
                                                 SetDisplaySessionState(true);
                                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.SessionBasic);
                                            }, 50f);
                    // Runs as soon as the slide is started, not from a callback, so the title
                    // animation plays alongside the slide.
                    m_sessionTitleAnimator.SetBool("Intermediate", false);
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Only SessionBasic leads here. The slide down activates the intermediate panel scrolled
        /// to its top (1) in one callback, and SetDisplaySessionState(false) hides the basic panel
        /// in the other. It does not consult m_advanceUnlocked; the lock only decides which
        /// m_sessionDown child is visible. Any other source returns true, so ChangeScreen throws.
        /// </summary>
        private bool ChangeToSessionIntermediateScreen()
        {
            switch (m_oldScreen)
            {
                case (ScreenType.SessionBasic):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.SlideToDown }, 
                                             m_basicSessionContent, m_intermediateSessionContent, default(Color), new Vector2(), () => 
                                             {
                                                 m_intermediateSessionContent.gameObject.SetActive(true);
                                                 m_scrollAdvanced.verticalNormalizedPosition = 1;
                                             }, null, () => 
                                             {
                                                 SetDisplaySessionState(false);
                                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.SessionIntermediate);
                                            }, 50f);
                    m_sessionTitleAnimator.SetBool("Intermediate", true);
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// From Main it zooms in at the pointer. From SessionBasic it runs FadeIn then FadeOut in
        /// white with no zoom, so the point is left at zero, and hides the session screen during
        /// the swap.
        /// </summary>
        private bool ChangeToSessionListScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_mainScreen.SetActive(false);
                                                m_sessionListScreen.SetActive(true);
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.StartedSessions);
                                            }});
                    return false;
                case (ScreenType.SessionBasic):
                    // Same swap order as the zoom case: the session screen is hidden before the
                    // list is shown, then Load runs and listeners are told.
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.FadeOut },
                                             null, null, Color.white, new Vector2(), null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_sessionScreen.SetActive(false);
                                                m_sessionListScreen.SetActive(true);
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.StartedSessions);
                                            }});
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The started-sandbox list opens only from Main, zooming in at the pointer position before
        /// the swap.
        /// </summary>
        private bool ChangeToSandboxListScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_mainScreen.SetActive(false);
                                                m_sandboxListScreen.SetActive(true);
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.StartedSandboxes);
                                            }});
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Same as the started-sandbox case but for m_sandboxProfListScreen, reached as
        /// DefaultSandboxes.
        /// </summary>
        private bool ChangeToSandboxProfListScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_mainScreen.SetActive(false);
                                                m_sandboxProfListScreen.SetActive(true);
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.DefaultSandboxes);
                                            }});
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The quiz list opens only from Main, with the same zoom-in at the pointer and the same
        /// swap, Load and notify order.
        /// </summary>
        private bool ChangeToQuizListScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                m_mainScreen.SetActive(false);
                                                m_quizListScreen.SetActive(true);
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.AllUsedQuizzesInLD);
                                            }});  
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The book list opens only from Main, zooming in at the pointer.
        /// </summary>
        private bool ChangeToBookListScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut },
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () =>
                                             {
                                                m_mainScreen.SetActive(false);
                                                m_bookListScreen.SetActive(true);
                                                if (Load != null) Load();
                                                if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.CompleteBooks);
                                            }});
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The theme list has the same two sources as the session list: a zoom-in from Main and a
        /// white fade from SessionBasic.
        /// </summary>
        private bool ChangeToThemeListScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                 m_mainScreen.SetActive(false);
                                                 m_themeListScreen.SetActive(true);
                                                 if (Load != null) Load();
                                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.AllSessions); 
                                            }});
                    return false;
                case (ScreenType.SessionBasic):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.FadeIn, NavigationAnimationManager.TransitionType.FadeOut },
                                             null, null, Color.white, new Vector2(), null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                 m_sessionScreen.SetActive(false);
                                                 m_themeListScreen.SetActive(true);
                                                 if (Load != null) Load();
                                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.AllSessions); 
                                            }});
                    return false;
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Report opens from Main or from StartedSessions, both zooming in at the pointer. The way
        /// back, in ChangeToMainScreen, leads only to Main.
        /// </summary>
        private bool ChangeToReportScreen(NavigationAnimationManager.Callback Load)
        {
            switch (m_oldScreen)
            {
                case (ScreenType.Main):
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                                             {
                                                 m_mainScreen.SetActive(false);
                                                 m_reportScreen.SetActive(true);
                                                 if (Load != null) Load();
                                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Report); 
                                            }});
                    return false;
                case ScreenType.StartedSessions:
                    m_animator.DoTransitions(new NavigationAnimationManager.TransitionType[] { NavigationAnimationManager.TransitionType.ZoomIn, NavigationAnimationManager.TransitionType.FadeOut }, 
                             null, null, Color.white, Input.mousePosition, null, new NavigationAnimationManager.Callback[] { () => 
                             {
                                 m_sessionListScreen.SetActive(false);
                                 m_reportScreen.SetActive(true);
                                 if (Load != null) Load();
                                 if(this.ScreenChanged != null) this.ScreenChanged(ScreenType.Report); 
                             }});
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Refresh the display of session depending of its complexity state 
        /// </summary>
        /// <param name="_basic"></param>
        private void SetDisplaySessionState(bool _basic)
        {
            // The lock indicator is refreshed first: child 0 when unlocked, child 1 when locked,
            // whichever panel is about to be shown.
            m_sessionDown.GetChild(0).gameObject.SetActive(m_advanceUnlocked);
            m_sessionDown.GetChild(1).gameObject.SetActive(!m_advanceUnlocked);

            // Exactly one of the two panels stays active: basic when _basic is true, intermediate
            // otherwise.
            if (_basic)
            {
                m_basicSessionContent.gameObject.SetActive(true);
                m_intermediateSessionContent.gameObject.SetActive(false);
            }
            else
            {
                m_basicSessionContent.gameObject.SetActive(false);
                m_intermediateSessionContent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Sets up the session screen without animation. For the intermediate panel it also raises
        /// the title animator's "Intermediate" bool. In the basic case the bool is left as it was;
        /// only the slide back in ChangeToSessionBasicScreen lowers it.
        /// </summary>
        public void InitSessionScreen(bool _basic)
        {
            SetDisplaySessionState(_basic);
            if (!_basic) m_sessionTitleAnimator.SetBool("Intermediate", true);
        }

        /// <summary>
        /// Sets the flag and applies the same child toggling as SetDisplaySessionState at once, so
        /// a visible session screen updates without navigating. Later refreshes read the flag and
        /// keep the state.
        /// </summary>
        public void UnlockIntermediateSession()
        {
            m_advanceUnlocked = true;
            m_sessionDown.GetChild(0).gameObject.SetActive(true);
            m_sessionDown.GetChild(1).gameObject.SetActive(false);
        }

        /// <summary>
        /// Reverse of UnlockIntermediateSession: it clears the flag and shows the second, locked
        /// child at once.
        /// </summary>
        public void RelockIntermediateSession()
        {
            m_advanceUnlocked = false;
            m_sessionDown.GetChild(0).gameObject.SetActive(false);
            m_sessionDown.GetChild(1).gameObject.SetActive(true);
        }

        /// <summary>
        /// Compute the screen coordonates for a aspecified element
        /// </summary>
        /// <param name="_element"></param>
        /// <param name="_canvasRect"></param>
        /// <returns></returns>
        private Vector2 ComputeCenterOfElementInScreenCoord(RectTransform _element, Rect _canvasRect)
        {
            // The element's lower-left edge in the parent rect is the parent size times anchorMin
            // plus offsetMin, and half the element's own size is added to reach its centre. The
            // result is then scaled from parent units to screen pixels. Example: parent 1920 wide,
            // anchorMin.x 0.5, offsetMin.x -100, width 200 gives 960 - 100 + 100 = 960, and 960 *
            // 1280 / 1920 = 640 on a 1280-pixel screen. The y coordinate is computed the same way
            // with heights.
            return new Vector2((_canvasRect.width * _element.anchorMin.x + _element.offsetMin.x + _element.rect.width * 0.5f) * Screen.width / _canvasRect.width,
                                (_canvasRect.height * _element.anchorMin.y + _element.offsetMin.y + _element.rect.height * 0.5f) * Screen.height / _canvasRect.height);
        }
    }

    /// <summary>
    /// Navigation Exception to manage Navigation Manager errors
    /// </summary>
    public class NavigationException : Exception
    {
        /// <summary>
        /// Builds a message naming both screens. For example, from AllSessions to Report with no
        /// extra text gives "Could not navigate to Report from AllSessions! " with a trailing
        /// space.
        /// </summary>
        public NavigationException(ScreenType fromScreen, ScreenType toScreen, string message = "") : base("Could not navigate to " + toScreen.ToString() + " from " + fromScreen.ToString() + "! " + message) {}
    }
}

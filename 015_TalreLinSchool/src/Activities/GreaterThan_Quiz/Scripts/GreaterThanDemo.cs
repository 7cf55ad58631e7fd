/*
 * Runs the demo-mode flow around the greater-than quiz: an intro panel closed by a click, a wait
 * for the quiz to finish, then a final panel shown after a delay. Start reads demo mode from
 * DemoManager. Outside demo mode it only hides the panels and the go-to-quiz button, and Update
 * returns at once. In demo mode Update moves through the states once per frame, with m_StateTime
 * holding the time the current state began. RestartQuiz, called by the replay button, selects the
 * demo config file and reloads the quiz scene, so Start runs again.
 */
using TalreLin.Analytics;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Configs;
using TalreLin.School.Demo;
using TalreLin.Treatments;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class GreaterThanDemo : MonoBehaviour
    {
        [Inject] protected ConfigBypasser configBypasser;
        [Inject] protected TreatmentsManager m_TreatmentsManager;
        [Inject] private DemoManager demoManager;
        [Inject] private ISceneContextLoader sceneManager;
        
        [SerializeField] private PPXGameGLE m_TheGame;
        
        [SerializeField] private GameObject PanelIntro;
        [SerializeField] private GameObject PanelFinal;
        [SerializeField] private GameObject PanelFinal2;
        
        [SerializeField] private GameObject ButtonTopLeftGoToQuiz;
        [SerializeField] private GameObject ButtonTopLeftToHide;

        private enum State
        {
            Intro,
            WaitingEnd,
            Final,
            Final2,
            None,
        }

        private State m_State;
        private float m_StateTime;

        /// <summary>
        /// Static, so it keeps its value when RestartQuiz reloads the scene. It is false on the
        /// first demo load and true on every later one, which is why the go-to-quiz button appears
        /// only from the second pass on.
        /// </summary>
        private static bool m_SecondPass;
        private bool m_IsModeDemo;
        /// <summary>
        /// Found once in Start. In demo mode, Update hides it on any frame where it is active, so
        /// it stays hidden even if something turns it back on.
        /// </summary>
        private ActivityQuizConfigNavigationView confNav;
        
        private void Start()
        {
            confNav = FindObjectOfType<ActivityQuizConfigNavigationView>();
            
            m_IsModeDemo = demoManager.IsDemoMode;

            HidePanels();
            
            ButtonTopLeftGoToQuiz.SetActive(false);
            
            if (m_IsModeDemo)
            {
                // Turns off the quiz end animation on the PPXGameGLE found by scene search, not
                // through m_TheGame.
                FindObjectOfType<PPXGameGLE>().QuizEndAnimationEnabled = false;
                ButtonTopLeftToHide.SetActive(false);
                
                // This is read before m_SecondPass is set just below, so the first pass shows no
                // button.
                ButtonTopLeftGoToQuiz.SetActive(m_SecondPass);
                
                m_SecondPass = true;
                m_State = State.Intro;
                PanelIntro.SetActive(true);
                m_StateTime = Time.time;
                
                m_TreatmentsManager.ReportTreatment($"DBSchool.Demo{AppInfoUtility.GetVersionMajor()}.StartInequalityQuiz");
            }
        }

        private void Update()
        {
            if (!m_IsModeDemo)
                return;

            if (confNav && confNav.gameObject.activeInHierarchy)
            {
                confNav.gameObject.SetActive(false);
            }
            
            // The 0.5 s guard ignores clicks during the first half second after the intro panel
            // opens. The return keeps this frame from also checking the later states.
            if (m_State == State.Intro && Input.GetButtonDown("Fire1") && Time.time > m_StateTime + 0.5f)
            {
                m_State = State.WaitingEnd;
                PanelIntro.SetActive(false);
                m_StateTime = Time.time;
                return;
            }
            
            if (m_State == State.WaitingEnd)
            {
                if (m_TheGame.HasFinishedQuiz())
                {
                    m_State = State.Final;
                    m_StateTime = Time.time;
                }
            }
            
            if (m_State == State.Final)
            {
                // Final lasts 4.5 s from the frame the quiz reported finished. For example, a
                // finish seen at t=10 shows PanelFinal on the first frame after t=14.5. Final2 has
                // no transition out in this Update.
                if (Time.time > m_StateTime + 4.5f)
                {
                    m_State = State.Final2;
                    PanelFinal.SetActive(true);
                    m_StateTime = Time.time;
                }
            }
        }

        private void HidePanels()
        {
            PanelIntro.SetActive(false);
            PanelFinal.SetActive(false);
            PanelFinal2.SetActive(false);
        }

        public void RestartQuiz()
        {
            // The config file is set before the scene load starts.
            configBypasser.SetConfigFile("Demo/Gym_GreaterThan_Quiz_Demo");
            sceneManager.LoadSceneAsync("ScGreaterThan", LoadSceneMode.Single, LoadSceneRelationship.Sibling);
        }
    }
}

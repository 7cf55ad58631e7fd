/*
 * Runs a guided tutorial over the sign sandbox scene when the demo manager is in demo mode;
 * otherwise Start only hides the panels and the quiz button, and Update returns at once. Start
 * registers listeners on TheMainScene that count valuables coming from each pipe and flag wheel
 * and central-button clicks, then shows the intro. Update drives a state machine: from Waiting it
 * starts the first hint whose condition still holds, in a fixed priority order, and each hint
 * state goes back to Waiting once its goal is met or its time runs out. Progress shows as the fill
 * ratio of the top-left quiz button, which ends full, pulsing and interactable.
 */
using System.Collections;
using TalreLin.Analytics;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Menus.ControlPanel.View;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Demo;
using TalreLin.Treatments;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.Sign_Sandbox
{
    public class SignSandboxDemo : MonoBehaviour
    {
        [Inject] protected ConfigBypasser configBypasser;
        [Inject] protected TreatmentsManager m_TreatmentsManager;

        [Inject] private DemoManager demoManager;

        [Inject] private ISceneContextLoader sceneManager;

        [Inject] private ControlPanelManager controlPanelManager;

        [SerializeField] private ToolbarView toolbarView;

        [SerializeField] private SandBoxGLE TheMainScene;
        [SerializeField] private GameObject PanelIntro;

        [SerializeField] private GameObject PanelClickOnTube;

        [SerializeField] private GameObject PanelClickBothTubes;

        [SerializeField] private GameObject PanelClickSeveralTimes;

        [SerializeField] private GameObject PanelLookSign;

        [SerializeField] private GameObject PanelExplain1;
        [SerializeField] private GameObject PanelExplain2;
        [SerializeField] private GameObject PanelExplain3;
        [SerializeField] private GameObject PanelUseWheel;
        [SerializeField] private GameObject PanelShowEquation;

        [SerializeField] private GameObject PanelFinal;
        [SerializeField] private GameObject PanelClickOnTube_LeftArrow;
        [SerializeField] private GameObject PanelClickOnTube_RightArrow;
        [SerializeField] private GameObject LeftWheel;
        [SerializeField] private GameObject RightWheel;
        [SerializeField] private GameObject LeftWhiteWheel;
        [SerializeField] private GameObject RightWhiteWheel;

        [SerializeField] private GameObject ButtonGoToQuiz;
        [SerializeField] private BT_EndDemo ButtonTopLeftGoToQuiz;
        [SerializeField] private GameObject ButtonTopLeftToHide;

        /// <summary>
        /// Current tutorial step; Waiting is the idle gap between hints, from which Update picks
        /// the next step.
        /// </summary>
        private enum State
        {
            Intro,
            Waiting,
            ClickOnTube,
            ClickBothTubes,
            ClickSeveralTimes,
            LookSign,
            Explain1,
            Explain2,
            Explain3,
            UseWheel,
            ShowEquation,
            GoToQuiz,
            None
        };

        private State m_State;
        /// <summary>
        /// Time.time when the current state, Waiting included, began; the state timers and
        /// StartStateGoToQuiz measure from it.
        /// </summary>
        private float m_StateTime;
        /// <summary>
        /// Time.time of the latest Fire1 press, recorded every frame in demo mode and read by
        /// TestStateWait.
        /// </summary>
        private float m_LastClickTime;

        /// <summary>
        /// Sums of the rounded Value of each valuable created from the left and right pipes, not
        /// counts of objects: a valuable worth 3 adds 3.
        /// </summary>
        public int m_NbCreatedLeft;
        public int m_NbCreatedRight;

        /// <summary>
        /// Progress flags that are only ever set from false to true.
        /// </summary>
        public bool m_HasCreatedAValueOverOne;
        public bool m_HasCreatedANotNoomValue;
        public bool m_HasClickedOnWheel;
        public bool m_HasClickedOnCentralbutton;
        public bool m_PannelGoToQuizOpened;

        /// <summary>
        /// Each is set when its hint starts, so each of these hints is shown at most once.
        /// </summary>
        private bool m_HasShownLookSign;
        private bool m_Explain1Done;
        private bool m_Explain2Done;
        private bool m_Explain3Done;

        /// <summary>
        /// Static, so it keeps its value across later loads of this scene in the same run: the
        /// first demo-mode Start leaves the quiz button disabled outside the editor, and every
        /// later one enables it.
        /// </summary>
        private static bool m_SecondPass;

        /// <summary>
        /// Waiting timing in seconds: no hint before m_WaitingLengthMin, then a click grace window
        /// that starts at m_WaitingLengthAfterClick and shrinks to zero at m_WaitingLengthMax; see
        /// TestStateWait.
        /// </summary>
        private float m_WaitingLengthBase = 6.0f;
        private float m_WaitingLengthMin = 6.0f;
        private float m_WaitingLengthAfterClick = 3.5f;
        private float m_WaitingLengthMax = 14.0f;

        private bool m_IsModeDemo;

        private void Start()
        {
            m_IsModeDemo = demoManager.IsDemoMode;
            HidePanels();

            ButtonTopLeftGoToQuiz.gameObject.SetActive(false);

            if (m_IsModeDemo)
            {
                ButtonTopLeftToHide.SetActive(false);
                ButtonTopLeftGoToQuiz.gameObject.SetActive(true);

                ButtonTopLeftGoToQuiz.SetInteractable(m_SecondPass || Application.isEditor);
                ButtonTopLeftGoToQuiz.SetFillRatio(0f);
                ButtonTopLeftGoToQuiz.GetComponent<Button>().onClick.AddListener(OpenPanelGoToQuiz);

                m_SecondPass = true;
                // Restores the minimum wait, which UpdateStateExplain may lower to 1 second.
                m_WaitingLengthMin = m_WaitingLengthBase;

                StartStateIntro();

                m_NbCreatedLeft = 0;
                TheMainScene.AddPipeListener(CountValuablesLeft, CountValuablesRight);
                TheMainScene.AddSwitchListener(DetectClickedOnSwitch);
                TheMainScene.AddTextPresentationHasChangedListener(DetectClickedOnCentralButton);

                // Reports a start event to the treatments manager, tagged with the app's major
                // version.
                m_TreatmentsManager.ReportTreatment(
                    $"DaldaVan.Demo{AppInfoUtility.GetVersionMajor()}.StartInequalitySandbox");

                StartCoroutine(ForceInputStyle());
            }
        }

        /// <summary>
        /// Waits for the end of the first frame before forcing the control panel into the pipe
        /// input style.
        /// </summary>
        private IEnumerator ForceInputStyle()
        {
            yield return new WaitForEndOfFrame();
            controlPanelManager.GetComponent<ControlPanelInputController>()
                .SetInputToolStyle(ControlPanelInputPipeController.Style.Pipe);
        }

        private void Update()
        {
            if (!m_IsModeDemo)
            {
                return;
            }

            // Recorded before the state logic so that a click in this frame already counts in
            // TestStateWait.
            if (Input.GetButtonDown("Fire1"))
            {
                m_LastClickTime = Time.time;
            }

            // Keeps the toolbar hidden for the whole demo, even if something turns it back on.
            if (toolbarView.gameObject.activeInHierarchy)
            {
                toolbarView.gameObject.SetActive(false);
            }


            // While the wait is still running, nothing else happens this frame.
            if (TestStateWait())
            {
                return;
            }

            // Tries each hint in priority order; the first whose condition holds switches state
            // and ends the frame. If none does, the state stays Waiting and the chain is retried
            // next frame.
            if (m_State == State.Waiting)
            {
                if (StartStateClickOnTube())
                {
                    return;
                }

                if (StartStateClickBothTubes())
                {
                    return;
                }

                if (StartStateExplain1())
                {
                    return;
                }

                if (StartStateExplain2())
                {
                    return;
                }

                if (StartStateExplain3())
                {
                    return;
                }

                if (StartStateUseWheel())
                {
                    return;
                }

                if (StartStateShowEquation())
                {
                    return;
                }

                if (StartStateGoToQuiz())
                {
                    return;
                }
            }

            if (m_State == State.Intro)
            {
                UpdateStateIntro();
            }

            if (m_State == State.ClickOnTube)
            {
                UpdateStateClickOnTube();
            }

            if (m_State == State.ClickBothTubes)
            {
                UpdateStateClickBothTubes();
            }

            if (m_State == State.Explain1 || m_State == State.Explain2 || m_State == State.Explain3)
            {
                UpdateStateExplain();
            }

            if (m_State == State.UseWheel)
            {
                UpdateStateUseWheel();
            }

            if (m_State == State.ShowEquation)
            {
                UpdateStateShowEquation();
            }
        }

        private void StartStateWaiting()
        {
            HidePanels();
            m_State = State.Waiting;
            m_StateTime = Time.time;
        }

        /// <summary>
        /// Returns true to keep waiting. Before m_WaitingLengthMin it always waits; after that it
        /// waits only while the last click falls inside a window that shrinks linearly to zero at
        /// m_WaitingLengthMax.
        /// </summary>
        private bool TestStateWait()
        {
            if (m_State != State.Waiting)
            {
                return false;
            }

            float timeSinceStart = Time.time - m_StateTime;
            if (timeSinceStart > m_WaitingLengthMin)
            {
                // With min 6 and max 14, at 10 seconds the window is 3.5 × (1 − 4/8) = 1.75 s, so
                // waiting ends once the last click is more than 1.75 s old; from 14 seconds on the
                // window is zero or negative and waiting ends. With min 1, the window starts at
                // the full 3.5 s after 1 second.
                float clickWaitingLengthLeft = m_WaitingLengthAfterClick *
                                               (1.0f - ((timeSinceStart - m_WaitingLengthMin) /
                                                        (m_WaitingLengthMax - m_WaitingLengthMin)));

                if (Time.time > m_LastClickTime + clickWaitingLengthLeft)
                {
                    return false;
                }
            }

            return true;
        }

        private void StartStateIntro()
        {
            m_State = State.Intro;
            PanelIntro.SetActive(true);
            m_StateTime = Time.time;
        }

        private void UpdateStateIntro()
        {
            if (Input.GetButtonDown("Fire1"))
            {
                // Ignores clicks in the first half second, so the intro stays up at least that
                // long.
                if (Time.time > m_StateTime + 0.5f)
                {
                    PanelIntro.SetActive(false);
                    // Goes straight to the tube hint if nothing has been created yet, otherwise to
                    // Waiting.
                    if (!StartStateClickOnTube())
                    {
                        StartStateWaiting();
                    }
                }
            }
        }

        /// <summary>
        /// Starts only while nothing has come from either pipe; a fill ratio of 0.2 marks the first
        /// step.
        /// </summary>
        private bool StartStateClickOnTube()
        {
            if (m_NbCreatedLeft + m_NbCreatedRight == 0)
            {
                m_State = State.ClickOnTube;
                PanelClickOnTube.SetActive(true);
                PlaceArrowOnTube();
                ShowArrows();
                m_StateTime = Time.time;
                ButtonTopLeftGoToQuiz.SetFillRatio(0.2f);
                return true;
            }

            return false;
        }

        private void UpdateStateClickOnTube()
        {
            if (m_NbCreatedLeft + m_NbCreatedRight > 0)
            {
                HidePanels();
                StartStateWaiting();
            }
        }

        /// <summary>
        /// Hint shown while no valuable above 1 has been created; sets the fill ratio to 0.4.
        /// </summary>
        private bool StartStateClickSeveralTimes()
        {
            if (!m_HasCreatedAValueOverOne)
            {
                m_State = State.ClickSeveralTimes;
                PanelClickSeveralTimes.SetActive(true);
                PlaceArrowOnTube();
                ShowArrows();
                m_StateTime = Time.time;
                ButtonTopLeftGoToQuiz.SetFillRatio(0.4f);
                return true;
            }

            return false;
        }

        private void UpdateStateClickSeveralTimes()
        {
            if (m_HasCreatedAValueOverOne)
            {
                HidePanels();
                StartStateWaiting();
            }
        }

        /// <summary>
        /// Starts while either pipe has produced nothing and shows only the arrow for the empty
        /// side: with left 2 and right 0, only the right arrow appears.
        /// </summary>
        private bool StartStateClickBothTubes()
        {
            if ((m_NbCreatedLeft == 0) || (m_NbCreatedRight == 0))
            {
                m_State = State.ClickBothTubes;
                PanelClickBothTubes.SetActive(true);
                PlaceArrowOnTube();
                PanelClickOnTube_LeftArrow.SetActive(m_NbCreatedLeft == 0);
                PanelClickOnTube_RightArrow.SetActive(m_NbCreatedRight == 0);
                m_StateTime = Time.time;
                ButtonTopLeftGoToQuiz.SetFillRatio(0.6f);
                return true;
            }

            return false;
        }

        private void UpdateStateClickBothTubes()
        {
            if ((m_NbCreatedLeft > 0) && (m_NbCreatedRight > 0))
            {
                HidePanels();
                StartStateWaiting();
            }
        }

        /// <summary>
        /// Shows its panel once, since m_HasShownLookSign is set at start; UpdateStateLookSign
        /// closes it after 5 seconds.
        /// </summary>
        private bool StartStateLookSign()
        {
            if (!m_HasShownLookSign)
            {
                m_State = State.LookSign;
                m_HasShownLookSign = true;
                PanelLookSign.SetActive(true);
                m_StateTime = Time.time;
                return true;
            }

            return false;
        }

        private void UpdateStateLookSign()
        {
            if (Time.time > m_StateTime + 5.0f)
            {
                HidePanels();
                StartStateWaiting();
            }
        }

        private bool StartStateExplain1()
        {
            if (!m_Explain1Done)
            {
                m_State = State.Explain1;
                m_Explain1Done = true;
                PanelExplain1.SetActive(true);
                m_StateTime = Time.time;
                return true;
            }

            return false;
        }

        private bool StartStateExplain2()
        {
            if (!m_Explain2Done)
            {
                m_State = State.Explain2;
                m_Explain2Done = true;
                PanelExplain2.SetActive(true);
                m_StateTime = Time.time;
                return true;
            }

            return false;
        }

        private bool StartStateExplain3()
        {
            if (!m_Explain3Done)
            {
                m_State = State.Explain3;
                m_Explain3Done = true;
                PanelExplain3.SetActive(true);
                m_StateTime = Time.time;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by the three explanation states: each panel stays up for 5 seconds, then Waiting
        /// resumes. Until Explain3 has started, the minimum wait drops to 1 second so the
        /// explanations follow closely; after that the base wait returns.
        /// </summary>
        private void UpdateStateExplain()
        {
            if (Time.time > m_StateTime + 5.0f)
            {
                HidePanels();
                StartStateWaiting();
                ButtonTopLeftGoToQuiz.SetFillRatio(0.7f);

                if (!m_Explain3Done)
                {
                    m_WaitingLengthMin = 1.0f;
                }
                else
                {
                    m_WaitingLengthMin = m_WaitingLengthBase;
                }
            }
        }

        /// <summary>
        /// Returns false, letting Update try ShowEquation, unless wheels are visible on the left
        /// pipe and no wheel click has been seen yet.
        /// </summary>
        private bool StartStateUseWheel()
        {
            if (!TheMainScene.WheelsAreVisibleOnLeftPipe())
            {
                return false;
            }

            if (!m_HasClickedOnWheel)
            {
                m_State = State.UseWheel;
                PanelUseWheel.SetActive(true);
                PlaceArrowOnWheel();
                ShowArrows();
                m_StateTime = Time.time;
                ButtonTopLeftGoToQuiz.SetFillRatio(0.8f);
                // The white overlays sit on the wheels, shifted 0.1 along z, and are blinked by
                // UpdateStateUseWheel.
                this.LeftWhiteWheel.transform.position =
                    this.LeftWheel.transform.position + new Vector3(0f, 0f, 0.1f);
                this.RightWhiteWheel.transform.position =
                    this.RightWheel.transform.position + new Vector3(0f, 0f, 0.1f);
                this.LeftWhiteWheel.SetActive(true);
                this.RightWhiteWheel.SetActive(true);
                return true;
            }

            return false;
        }

        private void UpdateStateUseWheel()
        {
            // Blinks about five times a second: at 1.0 s, 1.0 × 5 = 5 is odd, so the overlays
            // hide; at 1.2 s, 6 is even, so they show.
            bool wheelVisible = (Mathf.RoundToInt(Time.time * 5.0f) % 2) == 0;
            this.LeftWhiteWheel.SetActive(wheelVisible);
            this.RightWhiteWheel.SetActive(wheelVisible);

            // The overlays are hidden here because HidePanels does not touch them.
            if (m_HasClickedOnWheel)
            {
                HidePanels();
                StartStateWaiting();
                this.LeftWhiteWheel.SetActive(false);
                this.RightWhiteWheel.SetActive(false);
            }
        }

        private bool StartStateShowEquation()
        {
            if (!m_HasClickedOnCentralbutton)
            {
                m_State = State.ShowEquation;
                PanelShowEquation.SetActive(true);
                m_StateTime = Time.time;
                ButtonTopLeftGoToQuiz.SetFillRatio(0.9f);
                return true;
            }

            return false;
        }

        private void UpdateStateShowEquation()
        {
            if (m_HasClickedOnCentralbutton)
            {
                HidePanels();
                StartStateWaiting();
            }
        }

        private bool StartStateGoToQuiz()
        {
            // Fires once, and only after Waiting has lasted more than 10 seconds since
            // m_StateTime; it makes the quiz button interactable, pulsing and full. No update
            // method handles GoToQuiz, so the state machine stops here.
            if (!m_PannelGoToQuizOpened && (Time.time > m_StateTime + 10.0f))
            {
                m_State = State.GoToQuiz;

                ButtonTopLeftGoToQuiz.SetInteractable(true);
                ButtonTopLeftGoToQuiz.SetPulse(true);
                ButtonTopLeftGoToQuiz.SetFillRatio(1f);

                m_StateTime = Time.time;
                m_PannelGoToQuizOpened = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the quiz config override before loading the quiz scene as a single-mode sibling.
        /// </summary>
        public void StartQuiz()
        {
            configBypasser.SetConfigFile("Demo/Gym_GreaterThan_Quiz_Demo");
            
            sceneManager.LoadSceneAsync("ScGreaterThan", LoadSceneMode.Single, LoadSceneRelationship.Sibling);
        }

        /// <summary>
        /// Listener added to the top-left button in Start.
        /// </summary>
        public void OpenPanelGoToQuiz()
        {
            HidePanels();
            PanelFinal.SetActive(true);
            ButtonTopLeftGoToQuiz.SetPulse(false);
        }

        public void ButtonContinue()
        {
            HidePanels();
        }
        
        /// <summary>
        /// Pipe listener registered in Start; it adds the rounded value, so a value under 0.5 adds
        /// nothing.
        /// </summary>
        private void CountValuablesLeft(ValuableBase _vlb)
        {
            m_NbCreatedLeft += Mathf.RoundToInt(_vlb.Value);
            AValuableHasBeenCreated(_vlb);
        }

        private void CountValuablesRight(ValuableBase _vlb)
        {
            m_NbCreatedRight += Mathf.RoundToInt(_vlb.Value);
            AValuableHasBeenCreated(_vlb);
        }

        /// <summary>
        /// Flags any valuable worth more than 1, and any that has no Nums component.
        /// </summary>
        private void AValuableHasBeenCreated(ValuableBase _vlb)
        {
            if (_vlb.Value > 1)
            {
                m_HasCreatedAValueOverOne = true;
            }

            if (_vlb.GetComponent<TalreLin.School.Core.Tools.Nums.Scripts.Nums>() == null)
            {
                m_HasCreatedANotNoomValue = true;
            }
        }

        private void DetectClickedOnSwitch()
        {
            m_HasClickedOnWheel = true;
        }

        private void DetectClickedOnCentralButton()
        {
            m_HasClickedOnCentralbutton = true;
        }

        /// <summary>
        /// Also hides both arrows, so each transition through here clears them; the white wheel
        /// overlays are not included.
        /// </summary>
        private void HidePanels()
        {
            PanelIntro.SetActive(false);
            PanelClickOnTube.SetActive(false);
            PanelClickBothTubes.SetActive(false);
            PanelClickSeveralTimes.SetActive(false);
            PanelLookSign.SetActive(false);
            PanelExplain1.SetActive(false);
            PanelExplain2.SetActive(false);
            PanelExplain3.SetActive(false);
            PanelUseWheel.SetActive(false);
            PanelShowEquation.SetActive(false);
            PanelFinal.SetActive(false);
            PanelClickOnTube_LeftArrow.SetActive(false);
            PanelClickOnTube_RightArrow.SetActive(false);
        }

        /// <summary>
        /// Asks TheMainScene for both pipe positions and places each arrow at a fixed offset below
        /// its pipe, e.g. the left arrow at the left pipe plus (1, −4, 0).
        /// </summary>
        private void PlaceArrowOnTube()
        {
            Vector3 leftPosition = Vector3.zero;
            Vector3 rightPosition = Vector3.zero;
            TheMainScene.GetPipesPosition(ref leftPosition, ref rightPosition);

            PanelClickOnTube_LeftArrow.transform.position = leftPosition + new Vector3(1f, -4f, 0f);
            PanelClickOnTube_RightArrow.transform.position = rightPosition + new Vector3(-1.5f, -4f, 0f);
        }

        /// <summary>
        /// Reuses the same two arrow objects, moved to offsets that point at the wheels.
        /// </summary>
        private void PlaceArrowOnWheel()
        {
            Vector3 leftPosition = Vector3.zero;
            Vector3 rightPosition = Vector3.zero;
            TheMainScene.GetPipesPosition(ref leftPosition, ref rightPosition);

            PanelClickOnTube_LeftArrow.transform.position = leftPosition + new Vector3(3.5f, -3.16f, 0f);
            PanelClickOnTube_RightArrow.transform.position = rightPosition + new Vector3(-4f, -3f, 0f);
        }

        private void ShowArrows()
        {
            PanelClickOnTube_LeftArrow.SetActive(true);
            PanelClickOnTube_RightArrow.SetActive(true);
        }
    }
}

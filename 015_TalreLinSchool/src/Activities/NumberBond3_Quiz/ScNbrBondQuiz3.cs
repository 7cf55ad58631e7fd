/*
 * Runs one number-bond quiz question: a whole value (main) and two parts (left, right), one of
 * which the child types in through a shared numerical input. ComputeConfig loads each question,
 * chooses the unknown display from the sign of config.X and queues an intro on the action manager;
 * only at the end of that intro is the unknown display unlocked. Clicking a bond display, a ghost
 * slot or an enabled equation slot opens the input, whose digits are mirrored into the unknown
 * display. On submit, ComputeTest plays a verification with bars laid out in a line and an
 * equation built from flying text copies, then passes 1 or 0 to progressionController.AddStep.
 * m_LastAnswerCorrect carries over between calls, so a retry of the same question index keeps the
 * values and equation instead of rebuilding them.
 */
using UnityEngine;
using VALROVIA.Core.Math;
using VALROVIA.UIUtils;
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;
using TalreLin.NumericalInput;

namespace TalreLin.School.Activities.NumberBond3_Quiz
{
	/// <summary>
	/// Bars and ghost slots are parented under m_Root, and GetBondPos places them in root-local
	/// units where a value n is treated as n units wide. ComputeRootScale rescales m_Root so the
	/// largest value fits the camera view.
	/// </summary>
	public class ScNbrBondQuiz3 : TalreLin.School.Core.Activities.Quiz.ActivityQuizController<NumberBond3QuizConfig>
	{
        /// <summary>
        /// Supplies both the input object kept in currentInput and the awaited RequestInput call in
        /// OpenInputAndRequest.
        /// </summary>
        [Inject] private NumericalInputMultiplexer inputMultiplexer;

		[SerializeField] TextMesh textMeshPrefab;

        [SerializeField] TalreLin.School.Core.Menus.SuccessfulFeedback.FeedbackPlayer m_AnimEnd;

        /// <summary>
        /// Parent of the flying text copies created by ActEqt_LL; ClearAllChild is applied to it in
        /// ComputeConfig.
        /// </summary>
        [SerializeField] GameObject m_CreatedObjects;
        /// <summary>
        /// Parent of the bars and ghost slots; ClearAllChild is applied to it per question, and its
        /// scale is set by ComputeRootScale.
        /// </summary>
        [SerializeField] GameObject m_Root;
        /// <summary>
        /// Set to false in ComputeConfig when main exceeds 30, and then AnimVerif animates no bars.
        /// </summary>
        bool m_ShowNoom = true;

        /// <summary>
        /// Only the display in currentKeybordableBond is ever unlocked, and clicking any of the
        /// three opens input for that one.
        /// </summary>
        [SerializeField] NumberBondKeyboardController m_MainDsp;
        [SerializeField] NumberBondKeyboardController m_LeftDsp;
        [SerializeField] NumberBondKeyboardController m_RightDsp;

        [SerializeField] ValuableBase m_NumVerif;
        /// <summary>
        /// Template for ghost slots; StartInternal deactivates it, so ShowGhost_LL and PlopGhost_LL
        /// activate each clone themselves.
        /// </summary>
        [SerializeField] SlotPointi m_SlotPointi_GhostSlot;

		int m_MainVal = 0;
		int m_LeftVal = 0;
		/// <summary>
		/// m_RightVal is never read from config: ComputeConfig derives it as main minus left, e.g.
		/// main 10, left 3 gives right 7.
		/// </summary>
		int m_RightVal = 0;

        /// <summary>
        /// Correct answer, read from the unknown display in SetupTest right after its value is set
        /// and just before ResetValue clears it.
        /// </summary>
        int m_ValueToFind;
        /// <summary>
        /// Holds config.X unchanged; GetBondPos tests only its sign, so any positive or negative
        /// value works.
        /// </summary>
        int m_SideToFind; // -1 Left ; 0 Main ; 1 Right

        NumberBondKeyboardController currentKeybordableBond;


		[SerializeField] GameObject m_GOWaitNext = null;
        /// <summary>
        /// Starts true. Set by ComputeTest at submit time and read on the next ComputeConfig,
        /// SetupTest and AnimStart to tell a fresh question from a retry.
        /// </summary>
        bool m_LastAnswerCorrect = true;
        
		
        [SerializeField] TextMesh m_EqtL;
        [SerializeField] TextMesh m_EqtPlus;
        [SerializeField] TextMesh m_EqtR;
        [SerializeField] TextMesh m_EqtEqual;
        [SerializeField] TextMesh m_EqtA;
		bool m_ShowEquation;
		bool m_ShowSubtraction;

        /// <summary>
        /// Forced false in ComputeConfig whenever the equation is disabled for the question.
        /// </summary>
        bool m_ShowEquationAtStart;
        bool m_ShowNoomAtStart;

        [SerializeField] float m_ReducedActionDuration = 0.4f;
        /// <summary>
        /// Side codes in display order. The third entry is the unknown side in each case: sum gives
        /// {-1,1,0}, unknown left gives {0,1,-1}, unknown right gives {0,-1,1}.
        /// </summary>
        int[] m_AOrderOfShow;


        /// <summary>
        /// Most recent bar from AnimVerif_LL, the only one CleanModelWhenWrong destroys.
        /// </summary>
        ValuableBase m_LastValuableCreated;

        NumericalInputBase<uint> currentInput;

        int currentQuestionIndex;

        protected override void StartInternal()
        {
            base.StartInternal();

            // Kept so OpenInputAndRequest can test Visible and subscribe to onValueChanged on the
            // same input.
            this.currentInput = inputMultiplexer.GetInput<uint>() as NumericalInputBase<uint>;

            // All three displays feed OnSelectBond, which ignores the clicked display and always
            // targets the unknown.
            m_MainDsp.OnSelected += OnSelectBond;
            m_LeftDsp.OnSelected += OnSelectBond;
            m_RightDsp.OnSelected += OnSelectBond;

            // The equation slots also open input, but only while their Clickable3D is enabled;
            // ActStartEqtSum and ActStartEqtSubtraction decide that.
            m_EqtL.GetComponent<Clickable3D>().OnClicked += OnSelectGhost;
            m_EqtR.GetComponent<Clickable3D>().OnClicked += OnSelectGhost;
            m_EqtA.GetComponent<Clickable3D>().OnClicked += OnSelectGhost;

            m_SlotPointi_GhostSlot.gameObject.SetActive(false);
        }


        public override void ComputeConfig(NumberBond3QuizConfig config)
        {
            base.ComputeConfig(config);
            // Drops any animation still queued from the previous question or attempt before the
            // new series is added.
            actionManager.Clear();

            // A new question index resets the flag, so a wrong answer on the previous question
            // does not suppress the new setup.
            if (progressionController.GetCurrentQuestionStepIndex() != currentQuestionIndex)
            {
                m_LastAnswerCorrect = true;
            }
            currentQuestionIndex = progressionController.GetCurrentQuestionStepIndex();

            // After a wrong answer on the same question the equation stays on screen for the
            // retry.
            if (m_LastAnswerCorrect)
			{
				ClearEqt();
			}
            m_CreatedObjects.ClearAllChild();
            m_Root.ClearAllChild();

			m_MainVal = config.MainVal;
			m_LeftVal = config.LeftVal;
			m_RightVal = m_MainVal - m_LeftVal;
			m_ShowEquation = config.Equation;
			m_ShowSubtraction = config.ShowSubtraction;

            // The equation can only be shown at start when the equation is enabled at all.
            m_ShowEquationAtStart = config.ShowEquationAtStart && m_ShowEquation;
            m_ShowNoomAtStart = config.ShowNoomAtStart;
            m_ShowNoom = true;
            // Above 30, no bars are shown at start or during verification.
            if (m_MainVal > 30)
            {
                m_ShowNoom = false;
                m_ShowNoomAtStart = false;
            }

            // All displays stay locked through the intro; EnableInput at the end of SetupTest's
            // series unlocks only the unknown one.
            m_MainDsp.IsLocked = true;
            m_LeftDsp.IsLocked = true;
            m_RightDsp.IsLocked = true;

            m_SideToFind = config.X;
            if (config.X > 0)
            {
                currentKeybordableBond = m_RightDsp;
            }
            else if (config.X < 0)
            {
                currentKeybordableBond = m_LeftDsp;
            }
            else
            {
                currentKeybordableBond = m_MainDsp;
            }

            // Defaults to left, right, main. A subtraction starts with main and shows the known
            // part before the unknown, e.g. unknown left gives main, right, left.
            m_AOrderOfShow = new int[] { -1, 1, 0 }; // negatif left, positif right
            if (IsASubtraction())
            {
                m_AOrderOfShow[0] = 0;
                if (currentKeybordableBond == m_LeftDsp)
                {
                    m_AOrderOfShow[1] = 1;
                    m_AOrderOfShow[2] = -1;
                }
                else
                {
                    m_AOrderOfShow[1] = -1;
                    m_AOrderOfShow[2] = 1;
                }
            }


            SetupTest();
			// Done after SetupTest only queues its actions, so the equation slots are repositioned
			// immediately.
			BetterVisualisationForBigNumbers();
        }

        public void SetupTest()
        {

            ActionSerie serieTest = new ActionSerie();
            // Skipped on a retry, so display values and m_ValueToFind stay as they were.
            if (m_LastAnswerCorrect)
            {
                ActionParallel actParaDisableAll = new ActionParallel();
                actParaDisableAll.AddAction(m_MainDsp.Bond.Show_LL(false));
                actParaDisableAll.AddAction(m_LeftDsp.Bond.Show_LL(false));
                actParaDisableAll.AddAction(m_RightDsp.Bond.Show_LL(false));

                // Runs between the hide and show groups, so values change while the bonds are
                // hidden. Value must be read after SetValue and before ResetValue, or
                // m_ValueToFind would get the cleared value.
                ActionDelegate actChgVal = new ActionDelegate();
                actChgVal.StartActionEvent += () =>
                {
                    m_MainDsp.SetValue(m_MainVal);
                    m_LeftDsp.SetValue(m_LeftVal);
                    m_RightDsp.SetValue(m_RightVal);
                    m_ValueToFind = currentKeybordableBond.Value;
                    currentKeybordableBond.ResetValue();
                };

                ActionParallel actParaUnDisableAll = new ActionParallel();
                actParaUnDisableAll.AddAction(m_MainDsp.Bond.Show_LL(true));
                actParaUnDisableAll.AddAction(m_LeftDsp.Bond.Show_LL(true));
                actParaUnDisableAll.AddAction(m_RightDsp.Bond.Show_LL(true));

                serieTest.AddAction(actParaDisableAll);
                serieTest.AddAction(actChgVal);
                serieTest.AddAction(actParaUnDisableAll);
            }

			
			ActionDelegate actLaunch = new ActionDelegate();
			actLaunch.StartActionEvent += EnableInput;
			// On a retry, AnimStart runs only for the bars, because the equation is already on
			// screen.
			if ((m_LastAnswerCorrect && m_ShowEquationAtStart) || m_ShowNoomAtStart)
				serieTest.AddAction( AnimStart());
			// Added last, so input can open only after the whole intro has played.
			serieTest.AddAction( actLaunch);

            actionManager.Add(serieTest);
        }


		void EnableInput()
		{
			// Also called by the wrong-answer step in ComputeTest to allow another try.
			currentKeybordableBond.IsLocked = false;
		}


		void BetterVisualisationForBigNumbers()
		{
			// Digit count of the larger of main and left decides the spacing.
			int l_Length = DigitUtil.GetDigitCount(Mathf.Max(m_MainVal, m_LeftVal));
			m_EqtL    .transform.localPosition = new Vector3(-2, 0, 0);
			m_EqtPlus .transform.localPosition = new Vector3(0, 0, 0);
			m_EqtR    .transform.localPosition = new Vector3(2, 0, 0);
			m_EqtEqual.transform.localPosition = new Vector3(4, 0, 0);
            m_EqtA    .transform.localPosition = new Vector3(6, 0, 0);

			// With four or more digits, x becomes 1.5x minus 1: -2, 0, 2, 4, 6 turn into -4, -1,
			// 2, 5, 8, widening the gap from 2 to 3.
			if (l_Length >= 4)
			{
				m_EqtL    .transform.localPosition = m_EqtL    .transform.localPosition * 1.5f - new Vector3(1, 0, 0);
				m_EqtPlus .transform.localPosition = m_EqtPlus .transform.localPosition * 1.5f - new Vector3(1, 0, 0);
				m_EqtR    .transform.localPosition = m_EqtR    .transform.localPosition * 1.5f - new Vector3(1, 0, 0);
				m_EqtEqual.transform.localPosition = m_EqtEqual.transform.localPosition * 1.5f - new Vector3(1, 0, 0);
				m_EqtA    .transform.localPosition = m_EqtA    .transform.localPosition * 1.5f - new Vector3(1, 0, 0);
			}
		}
        



        void InputValueChanged(uint val)
        {
            // Mirrors each typed value into the unknown display while input is open; the uint is
            // cast to int.
            if (currentKeybordableBond != null)
            {
                currentKeybordableBond.SetValue((int)val);
            }
        }

        void OnSelectGhost()
        {
            if (ClavierCanOpen(currentKeybordableBond))
            {
                OpenInputAndRequest();
            }
        }

        void OnSelectBond(INumberBondKeyboardController _key)
        {
            // The key argument is ignored; the check and the request always concern the unknown
            // display.
            if (ClavierCanOpen(currentKeybordableBond))
            {
                OpenInputAndRequest();
            }
        }

        private async void OpenInputAndRequest()
        {
            // Guards against a second request while the input is already showing, since this async
            // void method can be entered again by another click.
            if (currentInput.Visible)
            {
                return;
            }

            // The display starts at 0 for each new entry.
            currentKeybordableBond.SetValue(0);

            currentInput.onValueChanged += InputValueChanged;

            var (canceled, value) = await inputMultiplexer.RequestInput<uint>();

            // Unsubscribed before handling the result, so later input changes no longer write into
            // the display.
            currentInput.onValueChanged -= InputValueChanged;

            // On cancel the display stays unlocked and keeps the last mirrored value.
            if (canceled)
                return;

            // Locked until the wrong-answer step or the next SetupTest unlocks it, so input cannot
            // reopen during verification.
            currentKeybordableBond.IsLocked = true;

            ComputeTest((int)value);
        }
        bool ClavierCanOpen(INumberBondKeyboardController _key)
        {
            return (_key != null) && (_key.IsLocked == false);
        }


		void ComputeRootScale()
		{

			// Largest of the three values, in root-local units per GetBondPos.
			int l_MaxVal = Mathf.Max(new int[] {m_MainVal, m_LeftVal, m_RightVal});

			// View width in world units, minus 4 as margin.
			float l_mainCamSize = Camera.main.orthographicSize * 2 * Camera.main.aspect;
			l_mainCamSize -= 4;

			float l_LengthRelativeToView = l_MaxVal / l_mainCamSize;
			// Scale is 0.9 times view width over max value, clamped to 0.25..2. E.g.
			// orthographicSize 5, aspect 16/9: width 17.78 - 4 = 13.78; max 10 gives 1.378, so
			// scale 1.24. A max of 0 gives 1/0 = infinity, clamped to 2, so scale 1.8.
			m_Root.transform.localScale = Vector3.one * 0.9f * Mathf.Clamp(1f/l_LengthRelativeToView, 0.25f, 2f);
		}


        void ComputeTest(int value)
        {
			actionManager.Clear();

			ComputeRootScale();


            ActionSerie serie = new ActionSerie();

            serie.AddAction(new ActionWait(0.5f));
            
            serie.AddAction(AnimVerif());

            ActionDelegate actionDelegate = new ActionDelegate();
            // Compares the submitted value; the flag is also read by the next ComputeConfig.
            m_LastAnswerCorrect = (value == m_ValueToFind);
            if (m_LastAnswerCorrect)
            {
                serie.AddAction(AnimWin());
                // The step starts the end feedback, and its DoActionEvent reports IsPlaying, tying
                // the step to that feedback.
                actionDelegate.StartActionEvent += () => m_AnimEnd.Play();
                actionDelegate.DoActionEvent += () => m_AnimEnd.IsPlaying();
            }
            else
            {
                // Wrong answer: show the wait-next object, display the error, then play its
                // wait-next action of 0.5 s.
                ActionDelegate actionDelegateShowWaitNext = new ActionDelegate();
                actionDelegateShowWaitNext.StartActionEvent += () => m_GOWaitNext.SetActive(true);
                serie.AddAction(actionDelegateShowWaitNext);
                serie.AddAction(() => errorNotifier.DisplayError());
                serie.AddAction(m_GOWaitNext.GetComponent<TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext.ObjectWaitNext>().CreateActionWaitNext(0.5f));
                // Runs after the wait-next: reports the wrong answer, hides the wait object,
                // removes the answer bar, unlocks the display and clears it for the next try.
                actionDelegate.StartActionEvent += () =>
                    {
                        WrongAnswer();
                        m_GOWaitNext.SetActive(false);
                        CleanModelWhenWrong();
                        EnableInput();
                        this.currentKeybordableBond.ResetValue();
                    };
            }

            if (m_LastAnswerCorrect)
                serie.AddAction(new ActionWait(1f));
            serie.AddAction(actionDelegate);

            // Progression is told only after every animation in the series has played.
            if (m_LastAnswerCorrect)
            {
                serie.AddAction(() => progressionController.AddStep(1));
            }
            else
            {
                serie.AddAction(() => progressionController.AddStep(0));
            }

            actionManager.Add(serie);
        }

        ActionBase AnimStartOneNoom(int Val, NumberBondKeyboardController _Dsp, int WhichSide, ref Clickable3D clickableGhost, float duration)
        {
            ActionBase action;
            // The unknown display gets a clickable ghost slot at its place; a known display gets a
            // bar with its value.
            if (currentKeybordableBond == _Dsp)
            {
                action = ShowGhost_LL(Val, _Dsp.transform.position, GetBondPos(Val, WhichSide), out clickableGhost, duration);
            }
            else
            {
                action = AnimVerif_LL(Val, _Dsp.transform.position, GetBondPos(Val, WhichSide), duration);
            }
            return action;
        }

        ActionBase AnimStart()
        {

            // Bars and equation both at start share the shorter duration, so the intro does not
            // run twice as long.
            float actionDuration = m_ShowEquationAtStart && m_ShowNoomAtStart ? m_ReducedActionDuration:1f;
            ComputeRootScale();
			Clickable3D clickableGhost = null;
            ActionSerie serie = new ActionSerie();

            if (m_ShowNoomAtStart)
            { 
	            // One step per side, in m_AOrderOfShow order; ref passes the ghost clickable out
	            // from whichever step creates it.
	            for (int i = 0; i < 3; i++)
	            {
	                if (m_AOrderOfShow[i] == 0)
	                {
	                    serie.AddAction(AnimStartOneNoom(m_MainVal, m_MainDsp, 0, ref clickableGhost, actionDuration));
	                }

	                if (m_AOrderOfShow[i] == -1)
	                {
	                    serie.AddAction(AnimStartOneNoom(m_LeftVal, m_LeftDsp, -1, ref clickableGhost, actionDuration));
	                }

	                if (m_AOrderOfShow[i] == 1)
	                {
	                   serie.AddAction(AnimStartOneNoom(m_RightVal, m_RightDsp, 1, ref clickableGhost, actionDuration));
	                }
	            }
        	}

            Clickable3D clickableThreeDot = null;
            if (m_ShowEquation && m_ShowEquationAtStart && m_LastAnswerCorrect)
            {
                // ActStartEqt is called inside the lambda, so clickableThreeDot is assigned when
                // that lambda runs; the final step reads the captured variable afterwards.
                serie.AddAction(new ActionInsertAction(() => ActStartEqt(out clickableThreeDot, actionDuration)));
            }
            

            serie.AddAction( () =>
            {
                // Unity's bool conversion is false for null or destroyed objects. The ghost and
                // the equation slot become clickable only once the intro has finished.
                if((bool)clickableGhost)
                	clickableGhost.enabled = true;
                if((bool)clickableThreeDot)
                	clickableThreeDot.enabled = true;
            });
			
            return serie;
        }

        ActionBase AnimVerif()
        {
            var serie = new ActionSerie();

            // Value in the display is the last mirrored input, which ComputeTest compares the same
            // way.
            bool correctResult = currentKeybordableBond.Value == m_ValueToFind;
            // Bars play faster when the answer is right and the equation will be built after them.
            float actionDuration = (correctResult && (!m_ShowEquationAtStart) && (!m_ShowEquationAtStart) && m_ShowEquation) ? m_ReducedActionDuration : 1f;

            Clickable3D ghostClickable = null;

            // Equation shown at start but bars not: the two known sides, the first two entries of
            // m_AOrderOfShow, get bars first, then a ghost at the unknown side from the third
            // entry.
            if (m_ShowEquationAtStart && (!m_ShowNoomAtStart && m_ShowNoom))
            {
                for (int i = 0; i < 2; i++)
                {
                    if (m_AOrderOfShow[i] == 0)
                    {
                        serie.AddAction(AnimStartOneNoom(m_MainVal, m_MainDsp, 0, ref ghostClickable, actionDuration));
                    }

                    if (m_AOrderOfShow[i] == -1)
                    {
                       serie.AddAction(AnimStartOneNoom(m_LeftVal, m_LeftDsp, -1, ref ghostClickable, actionDuration));
                    }

                    if (m_AOrderOfShow[i] == 1)
                    {
                        serie.AddAction(AnimStartOneNoom(m_RightVal, m_RightDsp, 1, ref ghostClickable, actionDuration));
                    }
                }
                serie.AddAction( PlopGhost_LL(m_ValueToFind, GetBondPos(m_ValueToFind, m_AOrderOfShow[2])) );
                serie.AddAction(new ActionWait(0.5f));
            }
            if (m_ShowEquationAtStart && m_ShowNoom)
            {
                // Bar with the typed value, placed at the unknown side; its length differs from
                // the gap when the answer is wrong.
                serie.AddAction(AnimVerif_LL(currentKeybordableBond.Value, currentKeybordableBond.transform.position, GetBondPos(currentKeybordableBond.Value, m_SideToFind), actionDuration));   
            }
            // Without an equation at start, the same known bars and ghost are added here, followed
            // by the answer bar.
            if (!m_ShowEquationAtStart)
            {
                if (!m_ShowNoomAtStart && m_ShowNoom)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (m_AOrderOfShow[i] == 0)
                        {
                            serie.AddAction(AnimVerif_LL(m_MainVal, m_MainDsp.transform.position, GetBondPos(m_MainVal, 0), actionDuration));
                        }

                        if (m_AOrderOfShow[i] == -1)
                        {
                            serie.AddAction(AnimVerif_LL(m_LeftVal, m_LeftDsp.transform.position, GetBondPos(m_LeftVal, -1), actionDuration));
                        }

                        if (m_AOrderOfShow[i] == 1)
                        {
                            serie.AddAction(AnimVerif_LL(m_RightVal, m_RightDsp.transform.position, GetBondPos(m_RightVal, 1), actionDuration));
                        }
                    }
                    serie.AddAction( PlopGhost_LL(m_ValueToFind, GetBondPos(m_ValueToFind, m_AOrderOfShow[2])) );
                    serie.AddAction(new ActionWait(0.5f));
                }

                if (m_ShowNoom)
                {
                    serie.AddAction(AnimVerif_LL(currentKeybordableBond.Value, currentKeybordableBond.transform.position, GetBondPos(currentKeybordableBond.Value, m_SideToFind), actionDuration));
                }
            }

            // Show Equation //
            if (correctResult && m_ShowEquation)
            {
                // The equation actions are created through a lambda given to ActionInsertAction
                // rather than in this method.
                serie.AddAction(new ActionInsertAction(() => ActVerifEqt(actionDuration)));

                serie.AddAction(new ActionWait(0.5f));
            }

            return serie;
        }

        ActionBase AnimWin()
        {
            // Empty series: a correct answer adds no animation of its own here.
            ActionSerie actionSerie = new ActionSerie();

            return actionSerie;
        }


		/// <summary>
		/// Returns a root-local centre. Main (0) sits at x 0; parts sit at y -1 under it. With main
		/// 10, left 3: left gives -5 - 1.5 + 3 = -3.5, and right 7 gives 5 + 3.5 - 7 = 1.5. A
		/// part's inner edge always lands at left - main/2 = -2, whatever value is passed.
		/// </summary>
		Vector3 GetBondPos(int _val, int _bond)
        {
			Vector3 result = Vector3.zero;

			if (_bond < 0)
            {
				result.y = -1f;
				result.x -= m_MainVal * 0.5f;
				result.x -= _val * 0.5f;
				result.x += m_LeftVal;
			}
			else if (_bond > 0)
			{
				result.y = -1f;
				result.x += m_MainVal * 0.5f;
				result.x += _val * 0.5f;
				result.x -= m_RightVal;
			}
			// Every bar and ghost shares z -2.
			result.z = -2;
			return result;
        }

        ActionBase AnimMove_LL(GameObject GO, Vector3 _startPos, Vector3 _endPos, float duration)
        {
            ActionSerie ActSrePlopEtPos = new ActionSerie();

            // The start comes from a display's world position and is converted into m_Root space;
            // the end is already root-local from GetBondPos.
            Vector3 startPos = m_Root.transform.InverseTransformPoint(_startPos);
            startPos.z = -2f;

            Vector3 endPos = _endPos;
            endPos.z = -2;

            // Placement happens when the action is built; zero scale keeps the object invisible
            // until its step plays.
            GO.transform.SetParent(m_Root.transform);
            GO.transform.localPosition = startPos;
            GO.transform.localScale = Vector3.zero;

            ActionParallel ActParaPlopEtPos = new ActionParallel();

            var ActIntPos = new ActionInterpolateVec3(Ease.QuadOut, startPos, endPos, duration);
            ActIntPos.m_UpdateValue += () => GO.transform.localPosition = ActIntPos.GetValue();

            var ActIntScl = new ActionInterpolateVec3(Ease.BackOut, Vector3.zero, Vector3.one, duration);
            ActIntScl.m_UpdateValue += () => GO.transform.localScale = ActIntScl.GetValue();

            // The sound plays at the start of the move, then position (QuadOut) and scale 0 to 1
            // (BackOut) run together.
            ActSrePlopEtPos.AddAction(() => SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.4f));

            ActParaPlopEtPos.AddAction(ActIntPos);
            ActParaPlopEtPos.AddAction(ActIntScl);
            ActSrePlopEtPos.AddAction(ActParaPlopEtPos);

            return (ActSrePlopEtPos);
        }

        ActionBase AnimVerif_LL(int _val, Vector3 _startPos, Vector3 _endPos, float duration)
        {
            var num = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_NumVerif);
            // Each call overwrites the reference. In AnimVerif, the answer bar is created last
            // when bars are shown, so that is what CleanModelWhenWrong removes.
            m_LastValuableCreated = num;
            num.SetValue(_val);
            return AnimMove_LL(num.gameObject, _startPos, _endPos, duration);
        }

        ActionBase ShowGhost_LL(int Val, Vector3 _startPos, Vector3 _endPos, out Clickable3D clickableGhost, float duration)
        {
            var gO = GameObject.Instantiate(m_SlotPointi_GhostSlot.gameObject).GetComponent<SlotPointi>();

            Vector3 posGO = gO.transform.localPosition;
            posGO.z--;
            gO.transform.localPosition = posGO;

            clickableGhost = gO.GetComponent<Clickable3D>();
            // Both the Clickable3D and the slot's own m_OnClicked call OnSelectGhost; the
            // Clickable3D stays disabled until AnimStart's final step.
            clickableGhost.OnClicked += OnSelectGhost;
            clickableGhost.enabled = false;
            gO.m_OnClicked += OnSelectGhost;
            gO.gameObject.SetActive(true);
            gO.SetValue(Val);

            // End x moves left by half the value: unknown right 7 with main 10, left 3 turns
            // centre 1.5 into -2, the split point.
            _endPos.x -= Val*0.5f;

            return AnimMove_LL(gO.gameObject, _startPos, _endPos, duration);
        }

        ActionBase PlopGhost_LL(int value, Vector3 _startPos)
        {
            var GOGhost = GameObject.Instantiate(m_SlotPointi_GhostSlot.gameObject).GetComponent<SlotPointi>();
            GOGhost.transform.SetParent(m_Root.transform);
            GOGhost.gameObject.SetActive(true);
            GOGhost.SetValue(value);

            // Same half-value shift as ShowGhost_LL; a value of 0 is shifted by 1 instead, and z
            // moves one unit from -2 to -3.
            _startPos.x -= value == 0 ? 1 : value*0.5f; 
            _startPos.z --;

            GOGhost.transform.localPosition = _startPos;
            GOGhost.transform.localScale = Vector3.zero;

            // Appears in place by scaling 0 to 1 over a fixed second, ignoring the shared
            // durations.
            var ActIntScl = new ActionInterpolateVec3(Ease.BackOut, Vector3.zero, Vector3.one, 1f);
            ActIntScl.m_UpdateValue += () => GOGhost.transform.localScale = ActIntScl.GetValue();

            return ActIntScl;
        }

        void ClearEqt()
        {
            m_EqtL.text = "";
            m_EqtR.text = "";
            m_EqtA.text = "";

            // Operator signs are hidden by zero scale and grown back by the interpolations in the
            // equation builders.
            m_EqtEqual.transform.localScale = Vector3.zero;
            m_EqtPlus .transform.localScale = Vector3.zero;
            // Restored because the subtraction form writes "-" into the same text.
            m_EqtPlus.text = "+";
            m_EqtEqual.text = "=";
        }

        void CleanModelWhenWrong()
        {
            if (m_LastValuableCreated != null)
            {
                Destroy(m_LastValuableCreated.gameObject);
                m_LastValuableCreated = null;
            }
        }

        /// <summary>
        /// The unknown is one of the parts, which can be written as main minus the known part.
        /// </summary>
        bool IsASubtraction() { return ((currentKeybordableBond == m_RightDsp) ||
		                                (currentKeybordableBond == m_LeftDsp)); }
        bool UnknownIsLeftMember() { return (currentKeybordableBond == m_LeftDsp); }

        ActionBase ActStartEqt(out Clickable3D clickableThreeDot, float duration)
        {
            // A sum is used whenever the unknown is main or the config disables subtraction.
            if (IsASubtraction() && m_ShowSubtraction)
            {
                return ActStartEqtSubtraction(out clickableThreeDot, duration);
            }
            else
            {

                return ActStartEqtSum(out clickableThreeDot, duration);
            }
        }

        ActionBase ActStartEqtSum(out Clickable3D clickableThreeDot, float duration)
        {
            var ActSreEqt = new ActionSerie();
            clickableThreeDot = null;

            // Each bond text is set before ActEqt_LL is called, because ActEqt_LL copies TextValue
            // when the action is built.
            m_LeftDsp.Bond.SetValue(m_LeftVal.ToString());
            // When the equation shows at start, the unknown term is "…" and its slot is kept for
            // AnimStart to enable; the other slots are disabled.
            if ((currentKeybordableBond == m_LeftDsp) && m_ShowEquationAtStart)
            {
                m_LeftDsp.Bond.SetValue("…");
                clickableThreeDot = m_EqtL.GetComponent<Clickable3D>();
                clickableThreeDot.enabled = false;
            }
            else
            {
                m_EqtL.GetComponent<Clickable3D>().enabled = false;
            }
            ActSreEqt.AddAction(new ActionWait(1.5f));
            // Without an equation at start, this is called from ActVerifEqtSum and skips the
            // unknown term, which ActVerifEqtSum then flies in.
            if (m_ShowEquationAtStart || (currentKeybordableBond != m_LeftDsp))
                ActSreEqt.AddAction(ActEqt_LL(m_LeftDsp.Bond, m_EqtL, duration));

            var ActIntPlus = new ActionInterpolate(Ease.BackOut, 0, 1, duration);
            m_EqtPlus.text = "+";
            ActIntPlus.m_UpdateValue += () => m_EqtPlus.transform.localScale = Vector3.one * ActIntPlus.GetValue();
            ActSreEqt.AddAction(ActIntPlus);

            m_RightDsp.Bond.SetValue(m_RightVal.ToString());
            if ((currentKeybordableBond == m_RightDsp) && m_ShowEquationAtStart)
            {
                m_RightDsp.Bond.SetValue("…");
                clickableThreeDot = m_EqtR.GetComponent<Clickable3D>();
                clickableThreeDot.enabled = false;
            }
            else
            {
                m_EqtR.GetComponent<Clickable3D>().enabled = false;
            }
            if (m_ShowEquationAtStart || (currentKeybordableBond != m_RightDsp))
                ActSreEqt.AddAction(ActEqt_LL(m_RightDsp.Bond, m_EqtR, duration));

            var ActIntEqual = new ActionInterpolate(Ease.BackOut, 0, 1, duration);
            ActIntEqual.m_UpdateValue += () => m_EqtEqual.transform.localScale = Vector3.one * ActIntEqual.GetValue();
            ActSreEqt.AddAction(ActIntEqual);

            m_MainDsp.Bond.SetValue(m_MainVal.ToString());
            if ((currentKeybordableBond == m_MainDsp) && m_ShowEquationAtStart)
            {
                m_MainDsp.Bond.SetValue("…");
                clickableThreeDot = m_EqtA.GetComponent<Clickable3D>();
                clickableThreeDot.enabled = false;
            }
            else
            {
                m_EqtA.GetComponent<Clickable3D>().enabled = false;
            }
            if (m_ShowEquationAtStart || (currentKeybordableBond != m_MainDsp))
                ActSreEqt.AddAction(ActEqt_LL(m_MainDsp.Bond, m_EqtA, duration));

            return ActSreEqt;
        }
        
        ActionBase ActStartEqtSubtraction(out Clickable3D clickableThreeDot, float duration)
        {
            var ActSreEqt = new ActionSerie();

            // Builds main - known = unknown. E.g. main 10, left 3, unknown right gives "10 - 3 =
            // …", with only the answer slot clickable.
            INumberBondKeyboardController keyboardWithUnknown = UnknownIsLeftMember()? m_LeftDsp : m_RightDsp;
            INumberBondKeyboardController keyboardWithKnown = UnknownIsLeftMember() ? m_RightDsp : m_LeftDsp;
            m_EqtL.GetComponent<Clickable3D>().enabled = false;
            m_EqtR.GetComponent<Clickable3D>().enabled = false;

            clickableThreeDot = m_EqtA.GetComponent<Clickable3D>();
            clickableThreeDot.enabled = false;


            m_MainDsp.Bond.SetValue(m_MainVal.ToString());
            ActSreEqt.AddAction(new ActionWait(1f));
            ActSreEqt.AddAction(ActEqt_LL(m_MainDsp.Bond, m_EqtL, duration));

            var ActIntPlus = new ActionInterpolate(Ease.BackOut, 0, 1, duration);
            m_EqtPlus.GetComponent<TextMesh>().text = "-";
            ActIntPlus.m_UpdateValue += () => m_EqtPlus.transform.localScale = Vector3.one * ActIntPlus.GetValue();
            ActSreEqt.AddAction(ActIntPlus);

            keyboardWithKnown.Bond.SetValue((UnknownIsLeftMember()? m_RightVal : m_LeftVal).ToString());
            ActSreEqt.AddAction(ActEqt_LL(keyboardWithKnown.Bond, m_EqtR, duration));

            var ActIntEqual = new ActionInterpolate(Ease.BackOut, 0, 1, duration);
            ActIntEqual.m_UpdateValue += () => m_EqtEqual.transform.localScale = Vector3.one * ActIntEqual.GetValue();
            ActSreEqt.AddAction(ActIntEqual);

            keyboardWithUnknown.Bond.SetValue("…");
            ActSreEqt.AddAction(ActEqt_LL(keyboardWithUnknown.Bond, m_EqtA, duration));
            return ActSreEqt;
        }

        ActionBase ActVerifEqt(float duration)
        {
            if (IsASubtraction() && m_ShowSubtraction)
            {
                return ActVerifEqtSubtraction(duration);
            }
            else
            {
                return ActVerifEqtSum(duration);
            }
        }

        ActionBase ActVerifEqtSum(float duration)
        { 
            var ActSreEqt = new ActionSerie();

            if (!m_ShowEquationAtStart)
            {
                // Without an equation at start, the known terms and signs are built first; the
                // clickable output is discarded.
                ActSreEqt.AddAction(ActStartEqtSum(out var _, duration));
            }

            // Only the unknown term flies, replacing the "…" or filling the empty slot.
            if (currentKeybordableBond == m_LeftDsp)
            {
                ActSreEqt.AddAction(ActEqt_LL(m_LeftDsp.Bond, m_EqtL, duration));
            }

            if (currentKeybordableBond == m_RightDsp)
            {
                ActSreEqt.AddAction(ActEqt_LL(m_RightDsp.Bond, m_EqtR, duration));
            }

            if (currentKeybordableBond == m_MainDsp)
            {
                ActSreEqt.AddAction(ActEqt_LL(m_MainDsp.Bond, m_EqtA, duration));
            }

            return ActSreEqt;
        }

        ActionBase ActVerifEqtSubtraction(float duration)
        {
            var ActSreEqt = new ActionSerie();
            INumberBondKeyboardController keyboardWithUnknown = UnknownIsLeftMember() ? m_LeftDsp : m_RightDsp;
            INumberBondKeyboardController keyboardWithKnown = UnknownIsLeftMember() ? m_RightDsp : m_LeftDsp;

            // Without an equation at start, main - known = is built here with no leading wait;
            // bond texts are used as they currently stand.
            if (!m_ShowEquationAtStart)
            {
                ActSreEqt.AddAction(ActEqt_LL(m_MainDsp.Bond, m_EqtL, duration));

                var ActIntPlus = new ActionInterpolate(Ease.BackOut, 0, 1, duration);
                m_EqtPlus.GetComponent<TextMesh>().text = "-";
                ActIntPlus.m_UpdateValue += () => m_EqtPlus.transform.localScale = Vector3.one * ActIntPlus.GetValue();
                ActSreEqt.AddAction(ActIntPlus);

                ActSreEqt.AddAction(ActEqt_LL(keyboardWithKnown.Bond, m_EqtR, duration));

                var ActIntEqual = new ActionInterpolate(Ease.BackOut, 0, 1, duration);
                ActIntEqual.m_UpdateValue += () => m_EqtEqual.transform.localScale = Vector3.one * ActIntEqual.GetValue();
                ActSreEqt.AddAction(ActIntEqual);
            }

            // The unknown bond's text flies into the slot after "=".
            ActSreEqt.AddAction(ActEqt_LL(keyboardWithUnknown.Bond, m_EqtA, duration));

            return ActSreEqt;
        }

        ActionBase ActEqt_LL(NumberBondDisplayer _source, TextMesh _destination, float duration)
        {
            var ActSreProj = new ActionSerie();

            // The copy is created and filled now, hidden under m_CreatedObjects, and shown only
            // when its first step runs.
            var Txm = instantiator.InstantiatePrefabForComponent<TextMesh>(textMeshPrefab);
            Txm.text = _source.TextValue;
            Txm.transform.parent = m_CreatedObjects.transform;
            Txm.transform.position = _source.transform.position;
            Txm.gameObject.SetActive(false);

            Vector3 _startPos = _source.transform.position;
            Vector3 _endPos = _destination.transform.position;

            var ActDel = new ActionDelegate();
            ActDel.StartActionEvent += () => Txm.gameObject.SetActive(true);
            ActSreProj.AddAction(ActDel);

            var ActInt = new ActionInterpolateVec3(Ease.QuadOut, _startPos, _endPos, duration);
            ActInt.m_UpdateValue += () => Txm.transform.position = ActInt.GetValue();
            ActSreProj.AddAction(ActInt);

            var ActDelDest = new ActionDelegate();
            // On arrival, the copy's text moves into the destination, the copy is destroyed and
            // the destination is activated.
            ActDelDest.StartActionEvent += () =>
            {
                _destination.text = Txm.text;
                Destroy(Txm.gameObject);
                _destination.gameObject.SetActive(true);
            };
            ActSreProj.AddAction(ActDelDest);

            return ActSreProj;
        }
    }
}

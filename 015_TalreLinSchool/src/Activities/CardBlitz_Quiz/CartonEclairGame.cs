/*
 * Runs a timed sum quiz: a row of valuables is shown between curtains, hidden, and the player
 * picks their total from a card deck. Each phase is queued as actions on actionManager, so steps
 * run in order and a tap clears whatever is pending. ComputeConfig builds the question, then
 * StartNewRound closes the curtains and deals the cards. Answer records the pick, and the
 * curtain-open callback runs the verification. When the total and the pick are both at most 10,
 * the verification also pours the shown values into a piped box beside the chosen number before
 * scoring.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using VALROVIA.Core.Math;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;

namespace TalreLin.School.Activities.CardBlitz_Quiz
{
    public class CartonEclairGame : ActivityQuizController<CardBlitzQuizConfig>
    {
        /// <summary>
        /// Source of valuable prefabs, looked up by representation name.
        /// </summary>
        [Inject] private ValueableBk m_VlbBk;
        [SerializeField] private DicePacker m_DPckr;
        public GameObject m_Root;
        public List<ValuableBase> m_LVlb = new List<ValuableBase>();
        public CardDeck m_CdDeck;
        public BoxCollider m_BxDecCol;
        public ValuableQuiz m_NBoxPrefab;
        /// <summary>
        /// Box holding the player's chosen number, kept so the next tap or question can destroy it.
        /// </summary>
        private ValuableBase m_CurrentAnswer;
        private int m_CurrentAnswerValue;
        public GameObject m_RootAnswer;
        public ValuableQuiz m_NBoxPipedPrefab;
        private ValuableQuiz m_CurrentBoxP;
        public Curtains m_CurtainMgr;
        private bool m_AnswerIsCorrect = false;
        /// <summary>
        /// Set by a wrong answer scored without the box comparison; the next ComputeConfig consumes
        /// it and skips rebuilding the question, so the same values stay on screen.
        /// </summary>
        private bool m_AvoidShowingQuestionAgain = false;
        public GameObject m_ParticleExp;
        /// <summary>
        /// Deck bounds copied from the config each question. GetAnswerCandidates may overwrite
        /// unset ones, and a skipped rebuild keeps them.
        /// </summary>
        private int m_DeckMin = -1;
        private int m_DeckMax = -1;
        /// <summary>
        /// Sum of the shown values' IntValue, which is the only correct pick.
        /// </summary>
        private int m_RightAnswer = 0;
        public GameObject m_PlusPrefab;
        [SerializeField]
        private ObjectWaitNext m_WaitNext;
        /// <summary>
        /// True when one value is shown and Rep contains "NumBoxSgl". That value then fills the
        /// piped box directly instead of being poured into it.
        /// </summary>
        private bool m_OnlyOneBox = false;

        protected override void StartInternal()
        {
            // Sizes the deck collider to 95% of the visible width and 6 high. Example:
            // orthographicSize 5 and aspect 1.6 give 16 × 0.95 = 15.2.
            m_BxDecCol.transform.localScale = new Vector3(Camera.main.orthographicSize * 2 * Camera.main.aspect * 0.95f, 6, 1);
            m_CurtainMgr.Init();
            base.StartInternal();
        }

        public override void ComputeConfig(CardBlitzQuizConfig config)
        {
			// Base runs first; the sequence below is then built into one ActionSerie and queued by
			// StartNewRound.
			base.ComputeConfig(config);
            ActionSerie Act = new ActionSerie();

            // The skip flag is one-shot: it is cleared here so only the round right after the
            // wrong answer reuses the old values.
            if(m_AvoidShowingQuestionAgain == true)
                m_AvoidShowingQuestionAgain = false;
            else
                InsertShowQuestionSequence(config, Act);

            StartNewRound(config, Act);
        }

		private void InsertShowQuestionSequence(CardBlitzQuizConfig config, ActionSerie ActS)
		{
            // Curtain callbacks and pending actions are dropped so a verification left from the
            // last round cannot fire into the new one.
            m_CurtainMgr.m_OnOpened = null;
            m_CurtainMgr.m_OnClosed = null;
            actionManager.Clear();

            m_CurtainMgr.Reset();
            m_Root.ClearAllChild();
			m_LVlb.Clear();
			m_CdDeck.m_Root.ClearAllChild();
			m_CdDeck.Clear();
			m_DeckMin = config.DeckMin;
			m_DeckMax = config.DeckMax;

            if(m_CurrentAnswer != null)
				UnityEngine.Object.Destroy(m_CurrentAnswer.gameObject);
			if(m_CurrentBoxP != null)
                UnityEngine.Object.Destroy(m_CurrentBoxP.gameObject);

            m_Root.ClearAllChild();
            m_Root.transform.position = Vector3.zero;
            m_LVlb.Clear();

            List<int> LValues = new List<int>();

			// Fixed values come from the LValues string split on the inherited separators. A null
			// string or the literal "NULL" falls back to NbrV random values in ValueMin..ValueMax
			// inclusive, hence the +1 on the exclusive int upper bound.
			if (config.LValues != null && config.LValues != "NULL")
                LValues = config.LValues.Split<int>(int.Parse, separators);
			else
                for(int i = 0; i < config.NbrV; ++i)
                    LValues.Add(Random.Range(config.ValueMin, config.ValueMax + 1));

			// Non-positive values are dropped, so the shown count, and the gaps between items, may
			// be smaller than NbrV.
			LValues.RemoveAll((Val) => { return (Val <= 0); });

            ValuableBase VlbF = m_VlbBk.GetVlb(config.Rep);
            // Spacing splits the screen width into count+1 gaps. Example: width 16 and 3 values
            // give an Offset of 4, so items sit at x = 0, 4 and 8 before the final pack.
            float Offset = (Camera.main.orthographicSize * 2 * Camera.main.aspect) / (LValues.Count + 1);
            bool AddBigger = config.Rep.Contains("Doigts");

            for (int i = 0; i < LValues.Count; ++i)
            {
                ValuableBase Vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(VlbF);
                // RodStyle picks the layout of each valuable's children: 0 stacks them one unit
                // apart upward, 1 marks a subgroup and packs them, and 2 hands them to the dice
                // packer.
                Vlb.m_SubGroup = config.RodStyle == 1;
                Vlb.SetValue(LValues[i], 1000);
                switch(config.RodStyle)
                {
                    case 0:
                        for(int j = 0; j < Vlb.LChild.Count; ++j)
                            Vlb.LChild[j].transform.localPosition = new Vector3(0, (float) j, 0);
                        break;
                    case 1:
                        new Packer
                        {
                            m_ZPos = 0,
                            m_FitScale = false,
                        }.Pack(Vlb.LChild, null);
                        break;
                    case 2:
                        m_DPckr.Compute(Vlb.LChild);     
                        break;
                }
                // Any nested ValuablesAggregate is hidden before display.
                ValuablesAggregate VlbA = Vlb.gameObject.GetComponentRecu<ValuablesAggregate>();
                if(VlbA)
                    VlbA.gameObject.SetActive(false);
                m_LVlb.Add(Vlb);

                Vlb.transform.parent = m_Root.transform;
                Vlb.transform.localPosition = new Vector3(i * Offset, 0, 0);
                // Representations whose Rep contains "Doigts" are doubled in x and y.
                if(AddBigger == true)
                {
                    Vector3 Scl = Vlb.transform.localScale;
                    Scl.x *= 2.0f;
                    Scl.y *= 2.0f;
                    Vlb.transform.localScale = Scl;
                }
                // A plus sign goes halfway to the next item, only between ValuableNumbers items,
                // so none follows the last one.
                if(i < LValues.Count - 1 && Vlb is ValuableNumbers)
                {
                    GameObject PlusA = instantiator.InstantiatePrefab(m_PlusPrefab);
                    PlusA.transform.parent = m_Root.transform;
                    PlusA.transform.position = Vlb.transform.position + new Vector3(Offset * 0.5f, 0, 0);
                }
            }

			// Must run after m_LVlb is filled; the deck and the scoring both read m_RightAnswer.
			CalculateRightAnswer();

			m_OnlyOneBox = m_LVlb.Count == 1 && config.Rep.Contains("NumBoxSgl") == true;

            new Packer { m_FitScale = false }.Pack_LL(m_Root);

            // The row stays hidden while the curtains close and is activated only once they are
            // shut, then revealed by opening them.
            m_Root.SetActive(false);
            ActS.AddAction(m_CurtainMgr.Close_LL(0, false, true));

            ActionDelegate ActShow = new ActionDelegate();
            ActShow.StartActionEvent += () =>
			{
                m_Root.SetActive(true);
			};
            ActS.AddAction(ActShow);

            ActS.AddAction(m_CurtainMgr.Open_LL(true, true));
			ActS.AddAction(ActionStarBarSetVisible(false));
		}

		private void CreateAnswerButtons()
		{
            m_CdDeck.gameObject.SetActive(true);
            m_CdDeck.SetActive(true);
            m_CdDeck.Compute(GetAnswerCandidates());
			// Each card tap is routed to Answer with the tapped valuable.
			m_CdDeck.AddTouchMethod<ValuableBase>(Answer);
		}

		private void FitAnswerButtonsInScreenWidth()
		{
			// Packs the dealt cards into the area of m_BxDecCol, scaling them up or down and
			// recentring; it must follow CreateAnswerButtons so the cards exist.
			new Packer(m_BxDecCol)
			{
                m_FitScale = true,
                m_AllowFill = true,
                m_AllowReduce = true,
                m_Recenter = true
			}.Pack_LL(m_CdDeck.m_Root);
		}

		private void StartNewRound(CardBlitzQuizConfig config, ActionSerie ActS)
        {
			ActionDelegate ActChoice = new ActionDelegate();
			ActChoice.StartActionEvent += () =>
			{
                CreateAnswerButtons();
                FitAnswerButtonsInScreenWidth();
			};

			// Closes the curtains with TimeShown as the timing argument, then deals the cards. The
			// whole series, including any question sequence added earlier, is queued here.
			ActS.AddAction(m_CurtainMgr.Close_LL(config.TimeShown, true, true));
			ActS.AddAction(ActChoice);
            actionManager.Add(ActS);
		}

        private List<int> GetAnswerCandidates()
        {
			// Small case: a gap under 11 and a total under 11 use a consecutive list, with unset
			// bounds defaulting to 1 and 10. With both bounds -1 and a total of 7, the list runs
			// from 1 to 10.
			if(m_DeckMax - m_DeckMin < 11 && m_RightAnswer < 11)
				return AppUtils.CreateIntList(m_DeckMin > 0 ? m_DeckMin : 1, m_DeckMax > 0 ? m_DeckMax : 10, 1);
			// Otherwise unset bounds are drawn near the total with the int overload, whose upper
			// bound is exclusive. Example: total 20 gives a minimum in 5..19 and a maximum in
			// 20..34.
			if(m_DeckMin <= 0)
				m_DeckMin = (int) Random.Range(Mathf.Max(m_RightAnswer - 15, 0), m_RightAnswer);
			if(m_DeckMax <= 0)
				m_DeckMax = (int) Random.Range(m_RightAnswer, m_RightAnswer + 15);
            // A gap of 5 or less is widened by 10 so the random list has room around the right
            // value.
            if(m_DeckMax - m_DeckMin <= 5)
				m_DeckMax += 10;
			return EquationQuizUtility
				.CreateRandomIntListIncludingValue(m_RightAnswer, 5, m_DeckMin, m_DeckMax);
        }

        private void CalculateRightAnswer()
        {
            m_RightAnswer = 0;
            // Adds every shown value; an empty row gives 0. Example: 3 and 4 give 7.
            for(int i = 0; i < m_LVlb.Count; ++i)
                m_RightAnswer += m_LVlb[i].IntValue;
        }

        private void Answer(ValuableBase _vlb)
        {
            m_CurtainMgr.ToggleReplayButton(false);
            // Stored before CanShowNumBoxSglComparison runs, which reads it.
            m_CurrentAnswerValue = _vlb.IntValue;
            // Stops the pending deal and close actions so the reveal starts from a clean queue.
            actionManager.Clear();
            m_AnswerIsCorrect = (m_RightAnswer == _vlb.IntValue);
            if(m_CurrentAnswer != null)
                UnityEngine.Object.Destroy(m_CurrentAnswer.gameObject);

			ActionSerie ActS = new ActionSerie();
			if (CanShowNumBoxSglComparison())
                InsertActionsToAnimateChosenAnswerEnteringNumBox(_vlb, ActS);
            else
                ResetAnswerButtonsDeck();
            InsertActionToOpenCurtainsAndVerifyResult(ActS);
            actionManager.Add(ActS);
        }

        private void InsertActionToOpenCurtainsAndVerifyResult(ActionSerie ActS)
        {
            ActionDelegate ActOpen = new ActionDelegate();
			// The curtain-open actions are appended to the same series only when this step starts,
			// so they run after the number-entry animation. AnimateAnswerVerification is hooked to
			// the opened event.
			ActOpen.StartActionEvent += () =>
			{
				m_CurtainMgr.m_OnOpened = AnimateAnswerVerification;               
                ActS.AddAction(m_CurtainMgr.Open_LL(false, true));
				ActS.AddAction(ActionStarBarSetVisible(true));
			};
            ActS.AddAction(ActOpen);
        }

        private void InsertActionsToAnimateChosenAnswerEnteringNumBox(ValuableBase _vlb, ActionSerie ActS)
        {
			// The chosen-number box is scaled to 0.85; ActCompareBoxes later matches the piped box
			// to this size.
			ValuableQuiz Vlb = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_NBoxPrefab);
            Vlb.transform.localScale = new Vector3(0.85f, 0.85f, 1);
            Vlb.SetValue(_vlb.IntValue, 1000);

            ValuableBase VlbChiffre = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("Chiffres"));
            VlbChiffre.SetValue(_vlb.IntValue, 1000);
            // The tapped card's position is copied before ResetAnswerButtonsDeck clears the deck.
            VlbChiffre.transform.position = _vlb.transform.position;

            m_CurrentAnswer = Vlb;
            ResetAnswerButtonsDeck();

            m_CurrentAnswer.transform.parent = m_RootAnswer.transform;
            m_CurrentAnswer.transform.localPosition = new Vector3(6, -2.5f, -1);

            Vector3 PosC = VlbChiffre.transform.position;
            // The digit flies to 10 units above the box and 3 nearer the camera in z, then
            // SetAnswer feeds it in. DoActionEvent hands back PipeBox.IsFilling, tying that step
            // to the box's fill state.
            Vector3 Pos = m_CurrentAnswer.transform.position + new Vector3(0, 10, -3);
            PipeBox PpB = m_CurrentAnswer.gameObject.GetComponentRecu<PipeBox>();

            ActionInterpolateVec3 ActIntM = new ActionInterpolateVec3(Ease.Linear, PosC, Pos, 0.5f);
            ActIntM.m_UpdateValue += () =>
			{
                VlbChiffre.transform.position = ActIntM.GetValue();
			};

            ActionDelegate ActSetD = new ActionDelegate();
            ActSetD.StartActionEvent += () =>
			{
                Vlb.SetAnswer(VlbChiffre);
			};

            ActSetD.DoActionEvent += () =>
			{
				return PpB.IsFilling;
			};

			ActS.AddAction(ActIntM);
            ActS.AddAction(ActSetD);

            ValuableQuiz VlbP = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_NBoxPipedPrefab);
            m_CurrentBoxP = VlbP;
            m_CurrentBoxP.transform.parent = m_RootAnswer.transform;
            m_CurrentBoxP.transform.localPosition = new Vector3(-8, -2.5f, -1);

            // Both boxes lose their colliders so they cannot take touches during the animation.
            m_CurrentBoxP.gameObject.DestroyAll<BoxCollider>();
            m_CurrentAnswer.gameObject.DestroyAll<BoxCollider>();

            // The piped box starts at zero scale and is grown by ActSetupBoxes; the single-value
            // case below shows it at full scale at once.
            m_CurrentBoxP.transform.localScale = Vector3.zero;

            if (m_OnlyOneBox == true)
            {
                // With one value, the piped box takes that value in place and the original is
                // destroyed. m_LVlb is emptied, so ActFillBoxes has nothing to pour.
                m_CurrentBoxP.transform.position = m_LVlb[0].transform.position;
                m_CurrentBoxP.transform.localScale = Vector3.one;
                (m_CurrentBoxP as NumBoxBase).m_QuizMode = false;
                m_CurrentBoxP.SetValue(m_LVlb[0].IntValue, 1000);
                UnityEngine.Object.Destroy(m_LVlb[0].gameObject);
                m_LVlb.Clear();

            }
        }

        private void ResetAnswerButtonsDeck()
        {
            m_CdDeck.SetActive(false);
            m_CdDeck.Clear();
            m_CdDeck.gameObject.SetActive(false);
        }

		private void AnimateAnswerVerification()
		{
			ActionSerie Answer = new ActionSerie();

            // NumTransition swaps each shown valuable for its number form first. The verification
            // is inserted lazily, so ActFillBoxes reads the swapped m_LVlb.
            if(progressionController.CurrentConfig.NumTransition == true)
                Answer.AddAction(TransformIntoNums());

			Answer.AddAction(new ActionInsertAction(ActionAnimateVerification));

            actionManager.Add(Answer);
		}

        private ActionBase ActSetupBoxes()
        {
			ActionSerie ActS = new ActionSerie();

            ActionDelegate ActZZ = new ActionDelegate();
            ActZZ.StartActionEvent += (() => {
                // Z = 0
                Vector3 Pos2 = m_CurrentBoxP.transform.position;
                Pos2.z = 0;
                m_CurrentBoxP.transform.position = Pos2;

                Pos2 = m_CurrentAnswer.transform.position;
                Pos2.z = 0;
                m_CurrentAnswer.transform.position = Pos2;
            });

			// Grows the piped box from nothing to (0.85, 0.85, 1), the chosen box's scale.
			ActionInterpolateVec3 ActSclBx = new ActionInterpolateVec3(Ease.QuadOut, Vector3.zero, new Vector3(0.85f, 0.85f, 1f), 0.5f);
			ActSclBx.m_UpdateValue += () =>
			{
                m_CurrentBoxP.transform.localScale = ActSclBx.GetValue();
            };

			// The timeline is: wait, flatten both boxes to z = 0, wait, then grow the piped box.
			ActS.AddAction(new ActionWait(0.5f));
			ActS.AddAction(ActZZ);
			ActS.AddAction(new ActionWait(0.5f));
            ActS.AddAction(ActSclBx);

            return ActS;
        }

        private ActionBase ActFillBoxes()
        {
			ActionSerie ActS = new ActionSerie();
            PipeBox PB = m_CurrentBoxP.gameObject.GetComponentRecu<PipeBox>();

            for(int i = 0; i < m_LVlb.Count; ++i)
            {
                ValuableBase Vlb = m_LVlb[i];

				// Detaching happens when this method builds the series, before the ClearAllChild
				// step runs, so clearing m_Root leaves these valuables alive.
				Vlb.transform.parent = null;
                // The target is captured at build time: 10 units above the piped box's current
                // position.
                ActionInterpolateVec3 ActIntMove = new ActionInterpolateVec3(Ease.Linear, Vlb.transform.position, m_CurrentBoxP.transform.position + new Vector3(0, 10, 0), 0.5f);
                ActIntMove.m_UpdateValue += () =>
                {
                    Vlb.transform.position = ActIntMove.GetValue();
                };

				ActionDelegate ActSet = new ActionDelegate();
				ActSet.StartActionEvent += () =>
				{
                    m_CurrentBoxP.SetAnswer(Vlb);
				};

				ActSet.DoActionEvent += () =>
				{
					return PB.IsFilling;
				};

                ActS.AddAction(ActIntMove);
                ActS.AddAction(ActSet);
            }

            return ActS;
        }

        private ActionBase ActCompareBoxes()
        {
            ActionParallel ActP = new ActionParallel();

            // Both boxes slide in parallel to x = -2.5 and 2.5 at y = -2 over 0.3 s.
            ActionInterpolateVec3 ActInt0 = new ActionInterpolateVec3(Ease.Linear, m_CurrentBoxP.transform.localPosition, new Vector3(-2.5f, -2, 0), 0.3f);
            ActInt0.m_UpdateValue += () =>
            {
                m_CurrentBoxP.transform.localPosition = ActInt0.GetValue();
            };

            ActionInterpolateVec3 ActInt1 = new ActionInterpolateVec3(Ease.Linear, m_CurrentAnswer.transform.localPosition, new Vector3(2.5f, -2, 0), 0.3f);
            ActInt1.m_UpdateValue += () =>
            {
                m_CurrentAnswer.transform.localPosition = ActInt1.GetValue();
            };

            ActP.AddAction(ActInt0);
            ActP.AddAction(ActInt1);

            // Scales are read at build time. Usually the piped box is still at zero, so nothing
            // shrinks. In the single-value case it is at one: its squared magnitude is 3 against
            // about 2.445 for (0.85, 0.85, 1), so it shrinks to match.
            Vector3 SClA = m_CurrentAnswer.transform.localScale;
            Vector3 SClB = m_CurrentBoxP.transform.localScale;
            if (SClA.sqrMagnitude < SClB.sqrMagnitude)
            {
                ActionInterpolateVec3 ActIntScale = new ActionInterpolateVec3(Ease.Linear, SClB, SClA, 0.2f);
                ActIntScale.m_UpdateValue += () =>
                {
                    m_CurrentBoxP.transform.localScale = ActIntScale.GetValue();
                };
                ActP.AddAction(ActIntScale);
            }

            return ActP;
        }

        bool CanShowNumBoxSglComparison()
        {
            // Both the total and the player's pick must be 10 or less for the box comparison.
            return m_RightAnswer <= 10 && !(m_CurrentAnswerValue > 10);
        }

		private ActionBase ActionAnimateVerification()           
		{
			ActionSerie ActS = new ActionSerie();
			ActionDelegate ActVerif = new ActionDelegate();
			ActVerif.StartActionEvent += () =>
			{
				if (!m_AnswerIsCorrect)
					ErrorNotifier.Notify();
				else
					SoundMgr.PlaySoundOnCam("Sounds/victory", 0.4f, false);
			};

			if (CanShowNumBoxSglComparison())
			{
				// Here the skip flag is cleared, so the next question is always rebuilt.
				m_AvoidShowingQuestionAgain = false;
                if(!m_OnlyOneBox)
					ActS.AddAction(ActSetupBoxes());
                // Removes the plus signs and anything else under m_Root; the valuables were
                // already detached when ActFillBoxes built its steps.
                ActS.AddAction(() =>
                {
                    m_Root.ClearAllChild();
                });
                ActS.AddAction(ActFillBoxes());
                ActS.AddAction(ActCompareBoxes());
            }
            else
            {
                // Without the comparison, a wrong answer keeps the same values for the next round.
                m_AvoidShowingQuestionAgain = !m_AnswerIsCorrect;
            }

            ActS.AddAction(new ActionWait(0.5f));
            ActS.AddAction(ActVerif);
            ActS.AddAction(new ActionWait(2.0f));

            // A correct pick plays AnimYeah with the total capped at 10. A wrong one waits for the
            // next prompt only when the comparison was shown.
            if (m_AnswerIsCorrect)
                ActS.AddAction(new ActionInsertActionArg<int>(AnimYeah, Mathf.Min(m_RightAnswer, 10)));
            else if (CanShowNumBoxSglComparison())
                ActS.AddAction(m_WaitNext.CreateActionWaitNext(0.5f));

            ActionDelegate ActResult = new ActionDelegate();
            ActResult.StartActionEvent += () =>
			{
				if (!m_AnswerIsCorrect)
					WrongAnswer();
				else
					RightAnswer();
			};
            ActS.AddAction(ActResult);

            return ActS;
		}

        protected override void WrongAnswer()
		{
			TrackError();

			// Queues the config's Back step as the next step.
			m_NextStep = progressionController.CurrentConfig.Back;
			progressionController.AddStep(m_NextStep, true);
		}



        private ActionBase TransformIntoNums()
        {
            ActionSerie ActS = new ActionSerie();

            for(int e = 0; e < m_LVlb.Count; ++e)
            {
                ActionSerie AS = new ActionSerie();

                ValuableBase Vlb = m_LVlb[e];
                // The index is copied because a for-loop variable is one variable shared by every
                // closure; reading e when ActDestroy fires would give the final count.
                int Idx = e;
                int Val = Vlb.IntValue;
				ValuableBase VlbNums = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("Nums"));
				VlbNums.SetValue(Val, 1000);
                VlbNums.gameObject.DestroyAll<BoxCollider>();
                VlbNums.transform.parent = m_Root.transform;
                VlbNums.transform.localPosition = Vlb.transform.localPosition;
				VlbNums.transform.localScale = Vector3.zero;



                // The original shrinks from one to zero over 0.3 s, then its number form grows
                // over 0.5 s. Only after both does the original get destroyed and replaced in
                // m_LVlb.
                ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.QuadIn, Vector3.one, Vector3.zero, 0.3f);
                ActInt.m_UpdateValue += () =>
                {
                    Vlb.transform.localScale = ActInt.GetValue();
                };

                ActionInterpolateVec3 ActInt2 = new ActionInterpolateVec3(Ease.QuadOut, Vector3.zero, Vector3.one, 0.5f);
                ActInt2.m_UpdateValue += () =>
                {
                    VlbNums.transform.localScale = ActInt2.GetValue();
                };



				ActionDelegate ActDestroy = new ActionDelegate();
				ActDestroy.StartActionEvent += () =>
				{
                    UnityEngine.Object.Destroy(Vlb.gameObject);
                    m_LVlb[Idx] = VlbNums;
                    SoundMgr.PlaySoundOnCam("Sounds/appear2", 0.4f, false);
				};

                AS.AddAction(ActInt);
                AS.AddAction(ActInt2);
                AS.AddAction(ActDestroy);
                ActS.AddAction(AS);
            }

            return ActS;
        }



		private ActionBase AnimYeah(int _value)
		{
			ActionSerie ActS = new ActionSerie();

			ValuableBase VlbN = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("NumsRod"));
			VlbN.SetValue(_value, 1000);
            float VlbZoom = 3f;
            VlbN.transform.localScale *= VlbZoom;        
            VlbN.gameObject.SetZRot(180, true);
			// Starts above the top edge by half the value, plus more for the 3× zoom. Example:
			// value 4 gives y = orthographicSize + 2 + 3.
			VlbN.transform.localPosition = new Vector3(0, Camera.main.orthographicSize + _value * 0.5f, -2);

            // Offscreen half because scale
            VlbN.transform.localPosition += new Vector3(0, _value * 0.5f * VlbZoom * 0.5f, 0);

			Vector3 PosGo = VlbN.transform.localPosition;
			// Slides 4 units down over 0.5 s, plays a sound, waits, returns over 0.3 s, then is
			// destroyed.
			Vector3 Farther = PosGo - new Vector3(0, 4, 0);

			ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.Linear, PosGo, Farther, 0.5f);
			ActInt.m_UpdateValue += () =>
			{
				VlbN.transform.localPosition = ActInt.GetValue();
			};

			ActionInterpolateVec3 ActInt2 = new ActionInterpolateVec3(Ease.Linear, Farther, PosGo, 0.3f);
			ActInt2.m_UpdateValue += () =>
			{
				VlbN.transform.localPosition = ActInt2.GetValue();
			};

			ActS.AddAction(ActInt);

            List<int> Noomes = new List<int> {9, 4, 4, 5, 3, 5, 6, 4, 8, 6}; // Value starting at 1
            // Wraps the value into 1..10 for the sound lookup. Example: 13 gives ((12 % 10) + 1) =
            // 3. The clamps map 0 to 1.
            int ValueInNoomesLimits = ((_value -1) % 10) + 1;
            // The table entry bounds the random variant. Example: value 3 reads 4 and draws 1..4,
            // since the int upper bound is exclusive, giving "NOOM 03_REAC 01" to "NOOM 03_REAC
            // 04".
            string Sound = "NOOM " + Mathf.Clamp(ValueInNoomesLimits, 1, 10).ToString("00") + "_REAC " + Random.Range(1, Noomes[Mathf.Clamp(ValueInNoomesLimits - 1, 0, 9)] + 1).ToString("00");

			ActionDelegate ActSound = new ActionDelegate();
			ActSound.StartActionEvent += () =>
			{
				SoundMgr.PlaySoundOnCam("Sounds/" + Sound, 0.25f, false);
            };

			ActionDelegate ActRemoveF = new ActionDelegate();
			ActRemoveF.StartActionEvent += () =>
			{
                UnityEngine.Object.Destroy(VlbN.gameObject);
			};

            ActS.AddAction(ActSound);
            ActS.AddAction(new ActionWait(0.5f));
            ActS.AddAction(ActInt2);
			ActS.AddAction(ActRemoveF);

			return ActS;
		}
	}
}

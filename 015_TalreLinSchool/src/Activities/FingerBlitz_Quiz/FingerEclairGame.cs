/*
 * Runs one round of a quiz: a number appears briefly behind curtains, and the player rebuilds it
 * with cards from a deck. ComputeConfig picks the target number and queues ComputeTest, which
 * shows the question, closes the curtains after the display time and then shows the deck and the
 * counter. Validating the deck calls Next, which queues CheckAnswer. CheckAnswer shows the
 * player's value next to the question and sends the progression controller forward on a match or
 * back on a miss. Each representation has three objects, for values of 50 or less, for the first
 * 50, and for the rest above 50.
 */
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Activities.FingerBlitz_Quiz
{
    public class FingerEclairGame : ActivityQuizController<FingerBlitzQuizConfig>
    {
        /// <summary>
        /// Objects with an A suffix show the answer; the others show the question.
        /// </summary>
        [SerializeField]
        private ChildFingers m_ChildF, m_ChildFA;
        [SerializeField]
        private ValuableDede m_Dede, m_DedeA;

        [SerializeField]
        private ChildFingers m_ChildF50, m_ChildF50_2;
        [SerializeField]
        private ChildFingers m_ChildFA50, m_ChildFA50_2;

        [SerializeField]
        private ValuableDede m_Dede50, m_Dede50_2;
        [SerializeField]
        private ValuableDede m_DedeA50, m_DedeA50_2;

        /// <summary>
        /// Set per round from config.Rep; chooses finger figures or Dede objects in both
        /// ShowQuestion and ShowAnswer.
        /// </summary>
        private bool m_IsChildFingerModel;

        [SerializeField]
        private Curtains m_CtnMgr;
        [SerializeField]
        private DeckMontessori m_Deck;
        [SerializeField]
        private CartonCompteur m_CtCpt;
        [SerializeField]
        private CompteurCartonSpot m_CtCptSpot;
        [SerializeField]
        private FeedbackPlayer m_AnimEnd;
        [SerializeField]
        private ObjectWaitNext m_WaitNext;

        /// <summary>
        /// Target number for the round, compared with the counter in CheckAnswer.
        /// </summary>
        private int m_CurrentValue;
        private float m_TimeDsp = 1f;

        /// <summary>
        /// Wires the deck once: clicking a card passes its valuable to the counter spot, validating
        /// checks the answer and cancelling resets the counter to 0.
        /// </summary>
        protected override void StartInternal()
        {
            m_CtnMgr.Init();
            m_Deck.GenerateDefaultDeck();
            m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);
            m_Deck.LimitDeck(100);
            base.StartInternal();
        }

        public override void ComputeConfig(FingerBlitzQuizConfig config)
        {
            base.ComputeConfig(config);
            // Drops any queued actions from a previous round before the new one is built.
            actionManager.Clear();

            m_Deck.gameObject.SetActive(false);
            m_CtCpt.SetValue(0);
            m_CtCpt.gameObject.SetActive(false);

            int lValue = 0;
            // A forced list such as "15,22" (parsed with int.Parse on the inherited separators)
            // supplies the value through AppUtils.GetElt; null, empty or "NULL" fall back to the
            // random range.
            if (config.LForceValue != null && config.LForceValue != "" && config.LForceValue != "NULL")
            {
                lValue = AppUtils.GetElt(AppUtils.Split(config.LForceValue, int.Parse, separators), false);
            }
            else
            {
                // Unity's integer Random.Range excludes the upper bound, so the defaults give 12
                // to 39.
                lValue = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
            }
            m_CurrentValue = lValue;
            m_TimeDsp = config.TimeDisplay;
            HideAllValuable();
            m_IsChildFingerModel = config.Rep == "ChildFinger";

            // The larger of ValueMax and DeckLimit wins: the defaults 40 and -1 give 40.
            m_Deck.LimitDeck(config.ValueMax > config.DeckLimit ? config.ValueMax : config.DeckLimit);
            actionManager.Add(ComputeTest());
        }

        /// <summary>
        /// Curtains close at once, the question is placed while hidden, then they open. The star
        /// bar is hidden, and the curtains close again with the display time as the first argument.
        /// The deck and counter appear only after that.
        /// </summary>
        private ActionBase ComputeTest()
        {
            var lTest = new ActionSerie();
            lTest.AddAction(m_CtnMgr.Close_LL(0f, false, true));
            var lAVal = new ActionDelegate();
            lAVal.StartActionEvent += () =>
            {
                HideAllValuable();
                ShowQuestion(m_CurrentValue);
            };
            lTest.AddAction(lAVal);

            lTest.AddAction(m_CtnMgr.Open_LL(true, true));

            lTest.AddAction(ActionStarBarSetVisible(false));
            lTest.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, true, true));

            var lADsp = new ActionDelegate();
            lADsp.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(true);
                m_CtCpt.gameObject.SetActive(true);
            };
            lTest.AddAction(lADsp);

            return lTest;
        }

        public void Next()
        {
            // The answer check is built at the moment the player validates, so it reads the
            // counter value at that time.
            actionManager.Add(CheckAnswer());
        }

        private void ResetCompteur()
        {
            m_CtCpt.SetValue(0);
        }

        /// <summary>
        /// The right-or-wrong branch is chosen here while the series is built, not when it runs;
        /// the counter value read now decides which actions are queued.
        /// </summary>
        private ActionBase CheckAnswer()
        {
            var lA = new ActionSerie();

            var lADeck = new ActionDelegate();
            lADeck.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(false);
            };
            lA.AddAction(lADeck);

            lA.AddAction(m_CtnMgr.Open_LL(false, true));

            lA.AddAction(ActionStarBarSetVisible(true));

            lA.AddAction(new ActionWait(1f));

            var lADsp = new ActionDelegate();
            lADsp.StartActionEvent += () =>
            {
                // The counter's value is drawn with the answer objects and the counter is hidden.
                ShowAnswer(m_CtCpt.CurrentValue);
                m_CtCpt.gameObject.SetActive(false);
            };
            lA.AddAction(lADsp);
            lA.AddAction(new ActionWait(0.5f));

            if (m_CurrentValue == m_CtCpt.CurrentValue)
            {
                var lARight = new ActionDelegate();
                lARight.StartActionEvent += () =>
                {
                    // A correct answer advances by one step.
                    m_NextStep = 1;
                };
                lA.AddAction(lARight);

                var lAfeedb = new ActionDelegate();
                lAfeedb.StartActionEvent += () =>
                {
                    m_AnimEnd.Play();
                };
                // This delegate reports whether the end feedback is still playing, so the series
                // moves on only after the feedback has finished.
                lAfeedb.DoActionEvent += () => !m_AnimEnd.HasFinished();

                lA.AddAction(lAfeedb);
            }
            else
            {
                var lAWrong = new ActionDelegate();
                lAWrong.StartActionEvent += () =>
                {
                    TrackError();
                    ErrorNotifier.Notify();
                    // A wrong answer records the error and takes the step given by the current
                    // config's Back value.
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                lA.AddAction(lAWrong);

                lA.AddAction(m_WaitNext.CreateActionWaitNext(1f));
            }

            var lANext = new ActionDelegate();
            lANext.StartActionEvent += () =>
            {
                // Both branches end here after a one-second wait, handing m_NextStep to the
                // progression controller.
                progressionController.AddStep(m_NextStep, true);
            };

            lA.AddAction(new ActionWait(1f));
            lA.AddAction(lANext);

            return lA;
        }

        /// <summary>
        /// Hides all twelve question and answer objects so only the ones set by ShowQuestion or
        /// ShowAnswer stay visible.
        /// </summary>
        private void HideAllValuable()
        {
            m_ChildF.gameObject.SetActive(false);
            m_ChildFA.gameObject.SetActive(false);

            m_ChildF50.gameObject.SetActive(false);
            m_ChildF50_2.gameObject.SetActive(false);
            m_ChildFA50.gameObject.SetActive(false);
            m_ChildFA50_2.gameObject.SetActive(false);

            m_Dede.gameObject.SetActive(false);
            m_DedeA.gameObject.SetActive(false);

            m_Dede50.gameObject.SetActive(false);
            m_Dede50_2.gameObject.SetActive(false);
            m_DedeA50.gameObject.SetActive(false);
            m_DedeA50_2.gameObject.SetActive(false);
        }

        /// <summary>
        /// Above 50 the value is split across two objects: 73 shows 50 and 23. Exactly 50 or less
        /// uses the single normal object.
        /// </summary>
        private void ShowChildFinger(int Value, ChildFingers _Normal, ChildFingers _Val50, ChildFingers _Above50)
        {
            if (Value > 50)
            {
                _Val50.gameObject.SetActive(true);
                _Above50.gameObject.SetActive(true);
                _Val50.SetValue(50);
                _Above50.SetValue(Value - 50);
            }
            else
            {
                _Normal.gameObject.SetActive(true);
                _Normal.SetValue(Value);
            }
        }

        /// <summary>
        /// Same 50-split as ShowChildFinger, for the Dede objects.
        /// </summary>
        private void ShowDede(int Value, ValuableDede _Normal, ValuableDede _Val50, ValuableDede _Above50)
        {
            if (Value > 50)
            {
                _Val50.gameObject.SetActive(true);
                _Above50.gameObject.SetActive(true);
                _Val50.SetValue(50);
                _Above50.SetValue(Value - 50);
            }
            else
            {
                _Normal.gameObject.SetActive(true);
                _Normal.SetValue(Value);
            }
        }

        private void ShowQuestion(int Value)
        {
            Debug.Log("ShowQuestion = " + Value);
            if (m_IsChildFingerModel)
            {
                ShowChildFinger(Value, m_ChildF, m_ChildF50, m_ChildF50_2);
            }
            else
            {
                ShowDede(Value, m_Dede, m_Dede50, m_Dede50_2);
            }
        }

        /// <summary>
        /// Shows the player's counter value in the answer objects, chosen by the same
        /// representation flag as the question.
        /// </summary>
        private void ShowAnswer(int Value)
        {
            Debug.Log("ShowAnswer = " + Value);
            if (m_IsChildFingerModel)
            {
                ShowChildFinger(Value, m_ChildFA, m_ChildFA50, m_ChildFA50_2);
            }
            else
            {
                ShowDede(Value, m_DedeA, m_DedeA50, m_DedeA50_2);
            }
        }
    }
}

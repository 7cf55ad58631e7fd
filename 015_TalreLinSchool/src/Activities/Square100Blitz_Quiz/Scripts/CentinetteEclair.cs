/*
 * Runs one quiz round. A number is shown on the model box m_Centi behind curtains for a limited
 * time, then the player rebuilds it in an answer box using cards from a deck and validates.
 * ComputeConfig picks the target value and queues the display sequence. The deck's validate
 * callback queues CheckAnswer, which reveals the model, plays a win or failure reaction and adds a
 * progression step of 1 or of the config's Back value. All timed steps run as ActionSerie chains
 * on actionManager.
 */
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Core.Tools.Centinette;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Square100Blitz_Quiz.Scripts
{
    public class CentinetteEclair : ActivityQuizController<Square100BlitzQuizConfig>
    {
        [SerializeField]
        private NumBox100 m_Centi, m_Centi_Answer;
        [SerializeField]
        private Core.Tools.Levier.Levier m_LvPipe, m_LvPipeAnswer;
        [SerializeField]
        private Curtains m_CurtainMgr;
        [SerializeField]
        private DeckMontessori m_Deck;
        [SerializeField]
        private CentiSpot m_CentiSpot;

        public int m_CurrentValue = 0;
        bool m_OpenAnswer;

        [SerializeField]
        private GameObject m_GPLeft, m_GPRight;
        [SerializeField]
        private ObjectWaitNext m_WaitNext;
        float m_TimeDsp = 1f;

        /// <summary>
        /// Wires the deck: a clicked card goes to m_CentiSpot.SetVlb, validate queues the answer
        /// check, and cancel sets the answer box to 0.
        /// </summary>
        protected override void StartInternal()
        {
            m_Deck.GenerateDefaultDeck();
            m_Deck.AddOnClickCarton<ValuableBase>(m_CentiSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);
            m_LvPipe.SetIsOn(true);

            m_CurtainMgr.Init();
            m_Centi.gameObject.DestroyAll<BoxCollider>(true);

            base.StartInternal();
        }

        public override void ComputeConfig(Square100BlitzQuizConfig config)
        {
            base.ComputeConfig(config);

            // Clears actionManager before hiding the input and queuing this round's sequence.
            actionManager.Clear();
            DisplayInput(false);

            m_Centi.HideCompteur(true);

            m_LvPipe.SetIsOn(config.OpenModel);
            
            m_OpenAnswer = config.OpenAnswer;

            int value = 0;
            // An empty or "NULL" LForceValue means a random value; otherwise the list is split
            // with separators and GetElt takes the value from it.
            if (config.LForceValue != null && config.LForceValue != "" && config.LForceValue != "NULL")
            {
                value = AppUtils.Split(config.LForceValue, int.Parse, separators).GetElt();
            }
            else
            {
                // Random.Range with ints excludes the maximum, so the defaults 0 and 100 give a
                // value from 0 to 99.
                value = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
            }

            m_CurrentValue = value;

            // Must be set before ComputeTest, which reads m_TimeDsp while it builds the
            // curtain-close step.
            m_TimeDsp = config.TimeDisplay;

            actionManager.Add(ComputeTest());

            // Limits the deck to the larger of the two values; the defaults, ValueMax 100 and
            // DeckLimit -1, give 100.
            m_Deck.LimitDeck(config.ValueMax > config.DeckLimit ? config.ValueMax : config.DeckLimit);
        }

        /// <summary>
        /// Detaches the object, tags it "DoNotBounds" and destroys it when its Touchable reports a
        /// touch release.
        /// </summary>
        public void DestrucOnUup(GameObject _go)
        {
            _go.tag = "DoNotBounds";
            var T = _go.GetComponentRecu<Touchable>();
            _go.transform.parent = null;
            T.m_TouchUp += () =>
            {
                Destroy(_go);
            };
        }

        public void ResetBocAnswer(bool _value)
        {
            m_Centi_Answer.SetValue(0);
        }

        /// <summary>
        /// The curtains close at once, the model gets the value behind a closed door, the curtains
        /// open to show it, the star bar hides, the curtains close using m_TimeDsp, and then the
        /// input appears. m_CurrentValue is read when that step runs, not when the series is built.
        /// </summary>
        private ActionBase ComputeTest()
        {
            var set = new ActionSerie();
            set.AddAction(m_CurtainMgr.Close_LL(0f, false, true));
            var showValue = new ActionDelegate();
            showValue.StartActionEvent += () =>
            {
                m_Centi.SetCloseDoor(true);
                m_Centi.SetValue(m_CurrentValue);
            };
            set.AddAction(showValue);
            set.AddAction(m_CurtainMgr.Open_LL(true,true));
            set.AddAction(ActionStarBarSetVisible(false));
            set.AddAction(m_CurtainMgr.Close_LL(m_TimeDsp, true, true));
            var showInput = new ActionDelegate();
            showInput.StartActionEvent += () =>
            {
                DisplayInput(true);
            };
            set.AddAction(showInput);

            return set;
        }

        /// <summary>
        /// The answer is compared when Next builds this series, not when it plays. Each branch sets
        /// m_NextStep in a delegate that runs before the final AddStep, so progression moves by 1
        /// on success or by the current config's Back on failure, one second after the reaction.
        /// </summary>
        private ActionBase CheckAnswer()
        {
            var set = new ActionSerie();
            var hideDeck = new ActionDelegate();
            hideDeck.StartActionEvent += () =>
            { 
                m_Deck.gameObject.SetActive(false);
            };
            set.AddAction(hideDeck);
            set.AddAction(m_CurtainMgr.Open_LL(false, true));
            set.AddAction(new ActionWait(0.5f));
            set.AddAction(ActionStarBarSetVisible(true));
            var openDoor = new ActionDelegate();
            openDoor.StartActionEvent += () =>
            {
                m_Centi.SetCloseDoor(false);
            };
            set.AddAction(openDoor);
            set.AddAction(new ActionWait(0.5f));

            if (m_CurrentValue == m_Centi_Answer.IntValue)
            {
                var success = new ActionDelegate();
                success.StartActionEvent += () =>
                {
                    m_NextStep = 1;
                };
                set.AddAction(success);
                set.AddAction(WinAnim());

            }
            else
            {
                var failure = new ActionDelegate();
                failure.StartActionEvent += () =>
                {
                    TrackError();
                    SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f);
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                set.AddAction(failure);
                set.AddAction(m_WaitNext.CreateActionWaitNext());
            }

            var nextStep = new ActionDelegate();
            nextStep.StartActionEvent += () =>
            {
                progressionController.AddStep(m_NextStep);
            };
            set.AddAction(new ActionWait(1f));
            set.AddAction(nextStep);

            return set;
        }

        /// <summary>
        /// Shows or hides the deck and the answer box together and resets the answer to 0 either
        /// way; the answer lever follows OpenAnswer only when the input is shown.
        /// </summary>
        private void DisplayInput(bool _value)
        {
            m_Deck.gameObject.SetActive(_value);
            m_Centi_Answer.gameObject.SetActive(_value);

            if (_value == true)
                m_LvPipeAnswer.SetIsOn(m_OpenAnswer);

            m_Centi_Answer.SetValue(0);
        }

        public void Next()
        {
            actionManager.Add(CheckAnswer());
        }

        public void ResetCompteur()
        {
            m_Centi_Answer.SetValue(0);
        }

        /// <summary>
        /// Plays a sound, then scales both m_GP objects from 0 to 3 with an elastic ease and back
        /// to 0 over 0.3.
        /// </summary>
        public ActionBase WinAnim()
        {
            var set = new ActionSerie();
            var ActDelegate = new ActionDelegate();
            ActDelegate.StartActionEvent += () =>
            {
                SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.4f);

            };
            var ActInt = new ActionInterpolate(Ease.ElasticOut, 0, 3, 1);
            ActInt.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt.GetValue();
            };

            var ActInt2 = new ActionInterpolate(Ease.SineInOut, 3, 0, 0.3f);
            ActInt2.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt2.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt2.GetValue();
            };

            set.AddAction(ActDelegate);
            set.AddAction(ActInt);
            set.AddAction(ActInt2);
            return set;
        }
    }
}

/*
 * Runs a quiz where a number is flashed as words behind curtains and the learner rebuilds it with
 * cards and a counter. StartInternal builds the card deck and wires its click, validate and cancel
 * events. ComputeConfig then picks the value, clears queued actions and queues ComputeTest: close
 * the curtains, write the value in words, open, wait, close again and show the input. Validating
 * queues CheckAnswer, which reveals the question and answer cartons, plays a win animation or
 * reports an error, and then advances progression by m_NextStep. All timed steps run as
 * ActionSerie sequences on the shared actionManager.
 */
using UnityEngine;
using UnityEngine.Events;
using VALROVIA.Core.Math;
using Zenject;

using System.Linq;

using TalreLin.School.Core.Activities; 
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Levier;
using Humanizer;
using TalreLin.School.Core.Valuables.Scripts;

using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Core.Menus.ErrorFeedback;


namespace TalreLin.School.Activities.AlphaNumbersBlitz_Quiz 
{
    public class LitteralEclairGame : ActivityQuizController<AlphaNumbersBlitzQuizConfig>
    {
        [SerializeField]
        NumBox100 m_Centi=null;
        [SerializeField]
        NumBox100 m_Centi_Answer = null;
        [SerializeField]
        Levier m_LvPipe = null;
        [SerializeField]
        Levier m_LvPipeAnswer = null;
        [SerializeField]
        Curtains m_CurtainMgr=null;
        [SerializeField]
        DeckMontessori m_Deck = null;
        [SerializeField]
        CentiSpot m_CentiSpot = null;
        [SerializeField]
        UnityEngine.UI.Text m_TextDsp = null;
        /// <summary>
        /// The round's value, written in words by SetDisplayValue and compared with the counter in
        /// CheckAnswer.
        /// </summary>
        public int m_CurrentValue=0;
        bool m_OpenAnswer;

        [SerializeField]
        GameObject m_GPLeft = null;
        [SerializeField]
        GameObject m_GPRight = null;
        [SerializeField]
        Carton m_CartonQuestion = null;
        [SerializeField]
        Carton m_CartonAnswer = null;
        float m_TimeDsp = 1.0f;

        [SerializeField]
        ObjectWaitNext m_ObjectWaitNext = null;

        protected override void StartInternal()
        {
            m_Deck.GenerateDefaultDeck();

            // Clicking a card hands its valuable to the centi spot.
            m_Deck.AddOnClickCarton<ValuableBase>(m_CentiSpot.SetVlb);

            // Validate runs Next, which queues the answer check; cancel sets the answer counter
            // back to zero.
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);
            // Starts at 100; ComputeConfig may raise this to the chapter maximum during a session.
            m_Deck.LimitDeck(100);

            m_LvPipe.SetIsOn(true);
            
            m_CurtainMgr.Init();

            m_Centi.gameObject.DestroyAll<BoxCollider>();// avoid being press board and when open it



            base.StartInternal();


            // Both cartons stay hidden until CheckAnswer reveals them.
            m_CartonQuestion.gameObject.SetActive(false);
            m_CartonAnswer.gameObject.SetActive(false);
        }

        public override void ComputeConfig(AlphaNumbersBlitzQuizConfig config)
        {
            base.ComputeConfig(config);
            // Drops any steps still queued from a previous round before the new test sequence is
            // added.
            actionManager.Clear();

            DisplayInput(false);
            m_Centi.HideCompteur(false);

            m_LvPipe.SetIsOn(config.OpenModel);
            // Always true here, so DisplayInput(true) always opens the answer lever.
            m_OpenAnswer = true;
            m_LvPipe.SetIsOn(true);
            m_TextDsp.text = "";
 
            int value = 0;

            // An empty string, null or the literal text NULL all mean no forced value, so a random
            // one is drawn.
            if (config.LForceValue != null && config.LForceValue != "" && config.LForceValue != "NULL")
            {
                // The forced list is split on the inherited separators into ints, and GetElt
                // supplies the value used for this round.
                value = AppUtils.GetElt<int>(AppUtils.Split<int>(config.LForceValue, System.Int32.Parse, separators), false);
            }
            else
            {
                // The integer Random.Range excludes the maximum, so the defaults give 0 to 99.
                value = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
            }

            m_CurrentValue = value;

            m_TimeDsp = config.TimeDisplay;

            // Building ComputeTest already runs its non-queued lines, so the counter is reset and
            // hidden now, before the curtains close.
            actionManager.Add(ComputeTest());



            // The deck limit is raised only during a launched session with a pedagogy manager;
            // otherwise the limit from StartInternal stays.
            if (statusManager != null && statusManager.Status != null && statusManager.Status.InSession && statusManager.Status.LaunchedSession != null
                && pedagogyManager != null)
            {
                int chapterMax = pedagogyManager.GetPedagogyForChapter(statusManager.Status.LaunchedSession.Theme.Chapter.GetHumanIndex()).max;

                // Taking the larger value lets the deck reach any configured value: a chapter max
                // of 50 with ValueMax 100 gives a limit of 100.
                chapterMax = Mathf.Max(chapterMax, config.ValueMax);

                m_Deck.LimitDeck(chapterMax);
            }


        }

        /// <summary>
        /// Tags the object, detaches it from its parent and destroys it when its Touchable reports
        /// a touch-up.
        /// </summary>
        public void DestrucOnUup(GameObject _go)
        {
            _go.tag = "DoNotBounds";
            Touchable t = _go.GetComponentRecu<Touchable>();
            _go.transform.parent = null;
            t.m_TouchUp += () => { Destroy(_go); };
        }

        public void ResetBocAnswer(bool _value)
        {
            m_Centi_Answer.SetValue(0);
        }

        /// <summary>
        /// Builds the display sequence. Only the queued steps are timed; the SetValue and SetActive
        /// calls below run while the sequence is being built.
        /// </summary>
        ActionBase ComputeTest()
        {
            ActionSerie serie = new ActionSerie();
            serie.AddAction(m_CurtainMgr.Close_LL());

            m_Centi.SetValue(0,-1);

            m_Centi.gameObject.SetActive(false);


            m_CartonQuestion.gameObject.SetActive(false);
            m_CartonAnswer.gameObject.SetActive(false);
            serie.AddAction(new ActionWait(0.3f));
            // The words are written while the curtains are closed, after a 0.3 second pause, so
            // the change isn't seen.
            serie.AddAction(()=> SetDisplayValue(m_CurrentValue));

            serie.AddAction(m_CurtainMgr.Open_LL());
            serie.AddAction(m_ObjectWaitNext.CreateActionWaitNext(1.0f));

            serie.AddAction(m_CurtainMgr.Close_LL(0,true));

            // Runs only once the curtains have closed again, revealing the deck, the answer
            // counter and the board.
            ActionDelegate show = new ActionDelegate();
            show.StartActionEvent += () =>
            {
                DisplayInput(true);
                m_Centi.gameObject.SetActive(true);
            };

            serie.AddAction(show);

         

            return serie;
        }


        /// <summary>
        /// Builds the answer-check sequence. Carton values and the right-or-wrong branch are fixed
        /// here, at validation time, from the counter's value then.
        /// </summary>
        ActionBase CheckAnswer()
        {
            ActionSerie serie= new ActionSerie();
            ActionDelegate d1 = new ActionDelegate();
            d1.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(false);
            };
            serie.AddAction(d1);


            serie.AddAction(m_CurtainMgr.Open_LL());

            serie.AddAction(new ActionWait(0.5f));
            d1 = new ActionDelegate();
            d1.StartActionEvent += () => 
            {
                
            };
            serie.AddAction(d1);
            

            serie.AddAction(new ActionWait(0.5f));

            // Set while building, so the answer carton shows the counter value at the moment of
            // validation.
            m_CartonQuestion.SetValue(m_CurrentValue);
            m_CartonAnswer.SetValue(m_Centi_Answer.IntValue);

            d1 = new ActionDelegate();
            d1.StartActionEvent += () =>
            {
                m_CartonQuestion.gameObject.SetActive(true);
            };

            ActionDelegate d2 = new ActionDelegate();
            d2.StartActionEvent += () =>
            {
                m_CartonAnswer.gameObject.SetActive(true);
            };
            serie.AddAction(d1);
            // The board shows the correct value between revealing the question carton and
            // revealing the answer carton.
            serie.AddAction(() => m_Centi.SetValue(m_CurrentValue, -1));
            serie.AddAction(new ActionWait(0.5f));
            serie.AddAction(d2);

            // For example, a value of 47 with a counter of 47 takes the win branch; a counter of
            // 46 takes the error branch.
            if (m_CurrentValue == m_Centi_Answer.IntValue)
            {
                ActionDelegate d3 = new ActionDelegate();
                d3.StartActionEvent += () =>
                {
                    // A right answer moves progression forward one step.
                    m_NextStep = 1;
                };
                serie.AddAction(d3);
                serie.AddAction(WinAnim());
            }
            else
            {
                ActionDelegate d3 = new ActionDelegate();
                d3.StartActionEvent += () =>
                {
                    TrackError();
                    ErrorNotifier.Notify();
                    // A wrong answer moves progression by the config's Back value.
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                serie.AddAction(d3);
                serie.AddAction(m_ObjectWaitNext.CreateActionWaitNext(1.0f));
            }
            ActionDelegate d4 = new ActionDelegate();
            d4.StartActionEvent += () =>
            {
                // A step of zero or less is recorded as an error before progression moves by it.
                if (m_NextStep <= 0)TrackError();
                progressionController.AddStep(m_NextStep);
            };
            serie.AddAction(new ActionWait(1.0f));
            serie.AddAction(d4);


            return serie;
        }

        /// <summary>
        /// Shows or hides the deck and the answer counter. The answer lever is set only when
        /// showing, and the counter is reset to zero in both cases.
        /// </summary>
        void DisplayInput(bool _value)
        {
            m_Deck.gameObject.SetActive(_value);
            m_Centi_Answer.gameObject.SetActive(_value);
            if(_value)
            m_LvPipeAnswer.SetIsOn(m_OpenAnswer);
            m_Centi_Answer.SetValue(0);
        }

        public void Next()
        {
            actionManager.Add(CheckAnswer());

        }

        void ResetCompteur()
        {
            m_Centi_Answer.SetValue(0);
        }


        /// <summary>
        /// Plays a cheer sound, then runs two interpolations in order. Each one applies its current
        /// value as a uniform scale to both objects on every update: 0 to 3 over the first, then 3
        /// back to 0.
        /// </summary>
        public ActionBase WinAnim()
        {

            ActionSerie serie = new ActionSerie();
            ActionDelegate d1 = new ActionDelegate();
          
            d1.StartActionEvent += () =>
            {
                SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.4f);
            };
            ActionInterpolate ActInt = new ActionInterpolate(
            Ease.CircIn,
            0,
            3.0f,
            1.0f,
            null
            );

            ActInt.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt.GetValue();

            };

            ActionInterpolate ActInt2 = new ActionInterpolate(
            Ease.QuadOut,
            3.0f,
            0,
            0.3f,
            null
            );
            ActInt2.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt2.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt2.GetValue();

            };

            serie.AddAction(d1);
            serie.AddAction(ActInt);
            serie.AddAction(ActInt2);

            return serie;
        }

        void SetDisplayValue(int _nbr)
        {
            // Humanizer writes the number as words, and a null culture falls back to the current
            // UI culture, so 42 becomes forty-two in English.
            m_TextDsp.text = _nbr.ToWords(null);
        }
    }
}

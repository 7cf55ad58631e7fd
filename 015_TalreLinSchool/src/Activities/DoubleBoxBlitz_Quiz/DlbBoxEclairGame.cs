/*
 * Runs a one-round number quiz: a number box shows a value picked from the config, the curtains
 * close on it after a set time, and the child picks the matching card from a deck. ComputeConfig
 * picks the value and queues the ComputeTest series on the action manager, and a card tap calls
 * Answer, which clears that manager and queues its own feedback series. m_CurrentValue is the
 * shared state: it is set per round, compared in Answer and sized in AnimYeah. The feedback series
 * ends by asking the progression controller to advance by one step or jump back by the config's
 * Back value.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.NumBox;

using TalreLin.School.Core.Tools.Card.Scripts;

using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;

using TalreLin.School.Core.Valuables.Scripts;

using TalreLin.School.Activities.CardBlitz_Quiz;

using Zenject;

namespace TalreLin.School.Activities.DoubleBoxBlitz_Quiz
{
    public class DlbBoxEclairGame : ActivityQuizController<DoubleBoxBlitzQuizConfig>
    {
        /// <summary>
        /// Bank of valuable prefabs looked up by name; used here for the "Chiffres" answer digit
        /// and the "NumsRod" celebration rod.
        /// </summary>
        [Inject]
        private ValueableBk m_VlbBk;

        [SerializeField] private Curtains m_CtrMgr;
        [SerializeField] private NumBox m_NBx;
        [SerializeField] private ValuableQuiz m_NBxAnswer;

        [SerializeField] private CardDeck m_CdDeck;
        [SerializeField] private BoxCollider m_BxCol;
        [SerializeField] private PipeBox m_PipeBx;

        /// <summary>
        /// Anchor pairs: L and R are where the two boxes sit during the test, ML and MR are where
        /// Answer slides them to side by side.
        /// </summary>
        [SerializeField] private GameObject m_AnchorL;
        [SerializeField] private GameObject m_AnchorR;
        [SerializeField] private GameObject m_AnchorML;
        [SerializeField] private GameObject m_AnchorMR;

        /// <summary>
        /// Target number of the current round; set in ComputeConfig and compared with the tapped
        /// card's IntValue.
        /// </summary>
        private int m_CurrentValue;
        /// <summary>
        /// Seconds the number stays visible before the curtains close; replaced by
        /// config.TimeDisplay each round.
        /// </summary>
        private float m_TimeDsp = 1;

        [SerializeField] private TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext.ObjectWaitNext m_WaitNext;

        protected override void StartInternal()
        {
            m_CtrMgr.Init();
            base.StartInternal();
        }

        public override void ComputeConfig(DoubleBoxBlitzQuizConfig config)
        {
            base.ComputeConfig(config);

            // Clearing the queued actions and the deck first lets ComputeConfig be called again
            // mid-round without a previous series or stale cards surviving.
            actionManager.Clear();

            m_CdDeck.Clear();

            int val = 0;
            // A forced list wins over randomness unless it is null, empty or the literal text
            // NULL; it is parsed as integers split on the shared separators, and GetElt chooses
            // which one is used.
            if (config.LForceValue != null && config.LForceValue != "" && config.LForceValue != "NULL")
                val = AppUtils.GetElt(AppUtils.Split(config.LForceValue, int.Parse, separators), false);
            else
                val = Random.Range(config.ValueMin, config.ValueMax);

            m_CurrentValue = val;
            m_TimeDsp = config.TimeDisplay;

            actionManager.Add(ComputeTest());
        }

        /// <summary>
        /// Builds the opening series in order: close the curtains, place and fill the question box
        /// while hidden, open to show it, hide the star bar, close again after m_TimeDsp seconds,
        /// then deal the cards.
        /// </summary>
        private ActionBase ComputeTest()
        {
            ActionSerie actS = new ActionSerie();

            //Close
            actS.AddAction(m_CtrMgr.Close_LL(0, false, true));

            //Init
            ActionDelegate actInit = new ActionDelegate();
            actInit.StartActionEvent += () =>
            {
                // Done inside a start callback rather than immediately so the boxes are
                // repositioned only after the first close, while the curtains hide them.
                m_NBx.SetValue(m_CurrentValue, -1);
                m_NBx.transform.position = m_AnchorL.transform.position;

                m_NBxAnswer.transform.position = m_AnchorR.transform.position;
                m_NBxAnswer.gameObject.SetActive(false);
            };
            actS.AddAction(actInit);

            //Open
            actS.AddAction(m_CtrMgr.Open_LL(true, true));
            actS.AddAction(ActionStarBarSetVisible(false));

            //Close
            actS.AddAction(m_CtrMgr.Close_LL(m_TimeDsp, true, true));

            ActionDelegate actTest = new ActionDelegate();
            actTest.StartActionEvent += () =>
            {
                // Resets the answer box to 0 before it is shown again in Answer.
                m_NBxAnswer.SetValue(0, 1000);

                m_CdDeck.gameObject.SetActive(true);
                m_CdDeck.SetActive(true);
                m_CdDeck.Compute(AppUtils.CreateIntList(1, 10, 1));
                // Each tapped card's valuable is routed to Answer, which ends this round.
                m_CdDeck.AddTouchMethod((ValuableBase _vlb) => Answer(_vlb));

                // Fits the dealt deck into m_BxCol, scaling it to the collider because m_FitScale
                // is on.
                Packer pack = new Packer(m_BxCol);
                pack.m_FitScale = true;
                pack.Pack_LL(m_CdDeck.m_Root);
            };
            actS.AddAction(actTest);

            return actS;
        }

        /// <summary>
        /// Feedback for a tapped card: shows the tapped value in the answer box, reopens the
        /// curtains, slides both boxes together, then plays the right or wrong branch before
        /// advancing progression.
        /// </summary>
        private void Answer(ValuableBase _vlb)
        {
            bool rightAnswer = _vlb.IntValue == m_CurrentValue;

            m_NBxAnswer.gameObject.SetActive(true);

            // Drops whatever is still queued so only this feedback series runs.
            actionManager.Clear();

            m_CdDeck.gameObject.SetActive(false);
            m_CdDeck.SetActive(false);

            // A fresh digit prefab carries the tapped value into the answer box instead of moving
            // the card itself.
            ValuableBase valableN = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("Chiffres"));
            valableN.SetValue(_vlb.IntValue, 1000);
            m_NBxAnswer.SetAnswer(valableN);

            ActionSerie actS = new ActionSerie();

            //Wait the box is not being filled
            ActionDelegate actWaitPipeBox = new ActionDelegate();
            // The action stays active while this returns true, so the series waits until the pipe
            // box stops filling.
            actWaitPipeBox.DoActionEvent += () => m_PipeBx.IsFilling;
            actS.AddAction(actWaitPipeBox);
            actS.AddAction(m_CtrMgr.Open_LL(false, true));
            actS.AddAction(ActionStarBarSetVisible(true));

            //Move the right and left NumBox
            ActionInterpolateVec3 ActIntL = new ActionInterpolateVec3(Ease.CubicInOut, m_AnchorL.transform.position, m_AnchorML.transform.position, 0.3f);
            ActIntL.m_UpdateValue += () =>
            {
                m_NBx.transform.position = ActIntL.GetValue();
            };

            ActionInterpolateVec3 ActIntR = new ActionInterpolateVec3(Ease.CubicInOut, m_AnchorR.transform.position, m_AnchorMR.transform.position, 0.3f);
            ActIntR.m_UpdateValue += () =>
            {
                m_NBxAnswer.transform.position = ActIntR.GetValue();
            };

            // Both boxes move at once over 0.3 s, from L and R to ML and MR.
            ActionParallel actPar = new ActionParallel();
            actPar.AddAction(ActIntL);
            actPar.AddAction(ActIntR);
            actS.AddAction(actPar);
            actS.AddAction(new ActionWait(0.5f));

            //Anim right or wrong
            ActionDelegate actRW;
            if (rightAnswer)
            {
                //Right
                ActionDelegate actRight = new ActionDelegate();
                actRight.StartActionEvent += () => 
                {
                    SoundMgr.PlaySoundOnCam("Sounds/victory", 0.4f, false);
                    // A right answer advances by exactly one step.
                    m_NextStep = 1;
                };

                actS.AddAction(actRight);
                // The rod size is clamped to 1..10, so a larger target still animates a 10 rod.
                actS.AddAction(AnimYeah(Mathf.Clamp(m_CurrentValue,1,10)));
            }
            else
            {
                // Wrong
                ActionDelegate actWrong = new ActionDelegate();
                actWrong.StartActionEvent += () =>
                {
                    TrackError();
                    ErrorNotifier.Notify();
                    // A wrong answer moves by the current config's Back value.
                    m_NextStep = progressionController.CurrentConfig.Back;
                };

                actS.AddAction(actWrong);
                // Waits 1.5 s (0.5 × 3) through the wait-next helper before moving on.
                actS.AddAction(m_WaitNext.CreateActionWaitNext(0.5f*3));
            }

            actRW = new ActionDelegate();
            actRW.StartActionEvent += () =>
            {
                // Runs last, after a 1 s pause, so both branches reach progression with m_NextStep
                // already set by their start callbacks.
                progressionController.AddStep(m_NextStep, true);
            };

            actS.AddAction(new ActionWait(1.0f));
            actS.AddAction(actRW);

            actionManager.Add(actS);
        }

        /// <summary>
        /// Drops a rod of length _value in from above the camera, plays its number sound, lifts it
        /// back and destroys it; the whole thing lasts about 1.3 s.
        /// </summary>
        private ActionBase AnimYeah(int _value)
        {
            ActionSerie actS = new ActionSerie();

            ValuableBase VlbN = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbBk.GetVlb("NumsRod"));
            VlbN.SetValue(_value, 1000);
            float fScale = 3;
            VlbN.transform.localScale *= fScale;

            // Rod is rotated 180° and scaled 3x; its start height above the top edge grows with
            // its length, _value × (0.6 + 0.5 × 3 × 0.5) = _value × 1.35, so a value of 4 starts
            // at orthographicSize + 5.4.
            AppUtils.SetZRot(VlbN.gameObject, 180, true);
            VlbN.transform.localPosition = new Vector3(0, Camera.main.orthographicSize + _value * 0.6f, -2);
            VlbN.transform.localPosition += new Vector3(0, _value * 0.5f * fScale * 0.5f, 0);

            Vector3 vN2 = VlbN.transform.localPosition;
            // Drop distance is fixed at 4 units whatever the rod length.
            Vector3 vN3 = vN2 - new Vector3(0, 4, 0);

            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.CubicInOut, vN2, vN3, 0.5f);
            ActInt.m_UpdateValue += () =>
            {
                VlbN.transform.localPosition = ActInt.GetValue();
            };

            ActionInterpolateVec3 ActInt2 = new ActionInterpolateVec3(Ease.CubicInOut, vN3, vN2, 0.3f);
            ActInt2.m_UpdateValue += () =>
            {
                VlbN.transform.localPosition = ActInt2.GetValue();
            };

            actS.AddAction(ActInt);
            //Anim number sound
            List<int> lReacCount = new List<int>() { 9, 4, 4, 5, 3, 5, 6, 4, 8, 6 };
            // Folds the value into 1..10; for example 13 gives 12 % 10 + 1 = 3.
            int val = (_value - 1) % 10 + 1;

            string Sound = "";

            // The upper bound is exclusive, hence the +1; for value 7 the list gives 6, so variant
            // 01 to 06 is picked, producing a name like "NOOM 07_REAC 04".
            Sound = "NOOM " + Mathf.Clamp(val, 1, 10).ToString("00") + "_REAC " + Random.Range(1, lReacCount[Mathf.Clamp(val - 1, 0, 9)] + 1).ToString("00");

            ActionDelegate actSPlay = new ActionDelegate();
            actSPlay.StartActionEvent += () =>
            {
                SoundMgr.PlaySoundOnCam("Sounds/" + Sound, 0.25f, false);
            };

            ActionDelegate actDestroy = new ActionDelegate();
            actDestroy.StartActionEvent += () =>
            {
                // The rod is instantiated each time AnimYeah runs, so destroying it here stops
                // rods from piling up across rounds.
                Destroy(VlbN.gameObject);
            };

            actS.AddAction(actSPlay);

            actS.AddAction(new ActionWait(0.5f));
            actS.AddAction(ActInt2);

            actS.AddAction(actDestroy);

            return actS;
        }
    }

    /// <summary>
    /// Settings for one round; ValueMin and ValueMax bound the random target, and a non-empty
    /// LForceValue overrides them.
    /// </summary>
    public class DoubleBoxBlitzQuizConfig : ActivityQuizConfig
    {
        public int ValueMin{get;set;}
        public int ValueMax{get;set;}
        public string LForceValue { get; set; }

        public float TimeDisplay{get;set;}

        public DoubleBoxBlitzQuizConfig()
        {
            ValueMin = 1;
            ValueMax = 10;
            LForceValue = "";
            TimeDisplay = 1.0f;
        }
    }
}

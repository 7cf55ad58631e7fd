/*
 * Runs an addition quiz on two numbers. Each round picks the operands, shows them as an equation
 * with optional number boxes, lets the child build the sum on a card counter, then checks it and
 * animates the boxes merging. ComputeConfig resets the scene and queues ComputeTest, and the
 * deck's validate callback calls Next, which queues CheckAnswer. CheckAnswer inserts AnimVerif,
 * which chooses SplitAndFill, ActFill or only ActMoveBoxes from the operand values. Every step
 * goes through the shared actionManager, so code inside delegates runs later and in order.
 */
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Core;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Valuables.Scripts;
using VALROVIA.Core.Math;
using UnityEngine;
using UnityEngine.Events;
using TalreLin.School.Core.Tools.NumBox;

namespace TalreLin.School.Activities._Quarantine.Operation2DigitEclair
{
    /// <summary>
    /// The defaults lead to random operands from 6 to 9, because both bounds are at least 5 and
    /// Unity's integer Random.Range leaves out the maximum.
    /// </summary>
    public class Operation2DigitQuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int Value1 { get; set; }
        public int Value2 { get; set; }
        public float TimeDsp { get; set; }
        public bool DspDice { get; set; }
        public bool DspEqt { get; set; }
        public Operation2DigitQuizConfig() : base()
        {
            DspDice = true;
            DspEqt = true;
            Value1 = 6;
            Value2 = 9;
            ValueMin = 6;
            ValueMax = 10;
            TimeDsp = 1f;

        }
    }
    public class Operation2Digit : ActivityQuizController<Operation2DigitQuizConfig>
    {
        #region Fields
        private float m_TimeDsp = 1f;
        [SerializeField]
        private Curtains m_CtnMgr;
        [SerializeField]
        private DeckMontessori m_Deck;
        [SerializeField]
        FeedbackPlayer m_AnimEnd;
        [SerializeField]
        private CartonCompteur m_CrtCpt;
        [SerializeField]
        private CompteurCartonSpot m_CtCptSpot;
        [SerializeField]
        private GameObject m_BTReset;
        [SerializeField]
        private ValuableQuiz m_VlbQuizPrefab;
        [SerializeField]
        GameObject m_RootVlbAnswer = null;
        [SerializeField]
        ValuableBase m_VlbA;

        [SerializeField]
        TextMesh m_Eqt1 = null;
        [SerializeField]
        TextMesh m_EqtSign = null;
        [SerializeField]
        TextMesh m_Eqt2 = null;
        [SerializeField]
        TextMesh m_EqtA = null;
        [SerializeField]
        TextMesh m_EqtEqual = null;

        [SerializeField]
        private ObjectWaitNext m_WaitNext;

        private bool m_DisplayDice;

        private int m_ValL;
        private int m_ValR;

        ValuableQuiz m_VlbWithPipe;

        ValuableQuiz m_VlbVerif11;
        ValuableQuiz m_VlbVerif12;
        ValuableQuiz m_VlbVerif21;
        ValuableQuiz m_VlbVerif22;
        #endregion

        /// <summary>
        /// Wires the deck at start: it gets cards for 10 to 100 in tens and for 0 to 9. A clicked
        /// card's valuable goes to the counter spot, validation calls Next, and each counter change
        /// is copied to m_VlbA.
        /// </summary>
        protected override void StartInternal()
        {
            m_Deck.GenerateDeck(new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 });
            m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_CrtCpt.m_OnValueChange += (_val) => { m_VlbA.SetValue(_val); };
            m_CtnMgr.Init();
            base.StartInternal();
        }
        private void SetEqt_LL(string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
        {
            m_Eqt1.text = _eqt1;
            m_Eqt2.text = _eqt2;
            m_EqtSign.text = _eqtSign;
            m_EqtA.text = _eqtA;
            m_EqtEqual.text = _equal;
        }
        /// <summary>
        /// Clearing actionManager first stops steps left from an earlier round from playing into
        /// this one. The boxes are rebuilt only after the operands are chosen, because they take
        /// those values.
        /// </summary>
        public override void ComputeConfig(Operation2DigitQuizConfig config)
        {
            base.ComputeConfig(config);
            m_RootVlbAnswer.SetActive(false);
            m_CrtCpt.gameObject.SetActive(false);
            m_Deck.gameObject.SetActive(false);
            actionManager.Clear();
            m_ValL = config.Value1;
            m_ValR = config.Value2;
            // Value1 and Value2 are kept unless both bounds are at least 5. With bounds 6 and 10,
            // each operand is drawn separately from 6 to 9.
            if (config.ValueMin >= 5 && config.ValueMax >= 5)
            {
                m_ValL = Random.Range(config.ValueMin, config.ValueMax);
                m_ValR = Random.Range(config.ValueMin, config.ValueMax);

            }
            m_DisplayDice = config.DspDice;
            SetEqt_LL("", "", "", "", "");
            PrepareTheBrissiauBoxes();
            actionManager.Add(ComputeTest());
        }

        /// <summary>
        /// Makes fresh left and right operand boxes four units above the first and second equation
        /// texts, gives them the operands and hides them. ComputeTest shows them later if
        /// m_DisplayDice is set.
        /// </summary>
        void PrepareTheBrissiauBoxes(){
            NewSingleBrissiauBox(ref m_VlbVerif11, m_Eqt1.transform.position + new Vector3(0, 4, 0));
            NewSingleBrissiauBox(ref m_VlbVerif21, m_Eqt2.transform.position + new Vector3(0, 4, 0));
            m_VlbVerif11.SetValue(m_ValL);
            m_VlbVerif21.SetValue(m_ValR);
            m_VlbVerif11.gameObject.SetActive(false);
            m_VlbVerif21.gameObject.SetActive(false);
            if(m_VlbVerif12 != null && m_VlbVerif12.gameObject != null)
                m_VlbVerif12.gameObject.SetActive(false);
            if(m_VlbVerif22 != null && m_VlbVerif12.gameObject != null)
                m_VlbVerif22.gameObject.SetActive(false);
            if (m_VlbWithPipe != null && m_VlbWithPipe.gameObject != null)
                m_VlbWithPipe.gameObject.SetActive(false);
        }
        void NewSingleBrissiauBox(ref ValuableQuiz _VlbVerif, Vector3 _Pos)
        {
            if (_VlbVerif != null)
            {
                GameObject.Destroy(_VlbVerif.gameObject);
                _VlbVerif = null;
            }
            _VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_VlbQuizPrefab);
            _VlbVerif.transform.localPosition = _Pos;
        }

        /// <summary>
        /// Intro played each round: close the curtains, write an equation such as 6 + 9 = ?, and
        /// show the boxes and the reset button. Then open the curtains, hide the star bar, and
        /// close again with m_TimeDsp. Last, show the deck, counter and answer area with the
        /// counter at 0.
        /// </summary>
        ActionBase ComputeTest()
        {
            ActionSerie Act = new ActionSerie();
            ActionDelegate ActD;


            ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { };
            Act.AddAction(ActD);
            Act.AddAction(m_CtnMgr.Close_LL(0, false, true));

            ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { SetEqt_LL(m_ValL.ToString(), "+", m_ValR.ToString(), "?", "=");m_VlbVerif11.gameObject.SetActive(m_DisplayDice);m_VlbVerif21.gameObject.SetActive(m_DisplayDice);m_BTReset.SetActive(true);};
            Act.AddAction(ActD);
            Act.AddAction(m_CtnMgr.Open_LL());
            Act.AddAction(ActionStarBarSetVisible(false));

            Act.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, false, true));
            ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { m_Deck.gameObject.SetActive(true); m_CrtCpt.gameObject.SetActive(true); m_RootVlbAnswer.SetActive(true); m_CrtCpt.SetValue(0); };
            Act.AddAction(ActD);
            return Act;
        }

        #region Validate
        /// <summary>
        /// Deck validate callback: hides the reset button and queues the check sequence.
        /// </summary>
        public void Next()
        {
            m_BTReset.SetActive(false);
            actionManager.Add(CheckAnswer());
        }

        #region Animation

        ActionBase CheckAnswer()
        {
            ActionSerie Act = new ActionSerie();
            ActionDelegate ActD;
            ActD = new ActionDelegate();

            ActD.StartActionEvent += () => m_Deck.gameObject.SetActive(false);
            Act.AddAction(ActD);
            Act.AddAction(m_CtnMgr.Open_LL(false));
            Act.AddAction(ActionStarBarSetVisible(true));
            Act.AddAction(new ActionWait(1));
            ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { };
            Act.AddAction(ActD);
            Act.AddAction(new ActionInsertAction(AnimVerif));

            // This comparison runs once, when Next builds the series, not when the step plays, so
            // the counter value at validation decides the branch. With operands 6 and 9, a counter
            // at 15 takes the success branch and a counter at 14 the error branch.
            if (m_ValL + m_ValR == m_CrtCpt.CurrentValue)
            {
                // On success the question mark becomes the counter value. After 0.5 the next step
                // is set to 1 and the success feedback plays. That delegate keeps running while
                // its DoActionEvent returns true, which lasts until the feedback has finished.
                Act.AddAction(() => { m_EqtA.text = m_CrtCpt.CurrentValue.ToString(); });

                
                ActD = new ActionDelegate();
                ActD.StartActionEvent += () => { m_NextStep = 1; };

                Act.AddAction(new ActionWait(0.5f));
                Act.AddAction(ActD);
                ActD = new ActionDelegate();
                ActD.StartActionEvent += () => { m_AnimEnd.Play(); };
                ActD.DoActionEvent += () => { return !m_AnimEnd.HasFinished(); };
                Act.AddAction(ActD);
            }
            else
            {
                // On error the mistake is tracked, a sound plays and the next step becomes the
                // current config's Back value. The wait-next object then holds the series, with
                // 1.5 as its argument.
                ActD = new ActionDelegate();
                ActD.StartActionEvent += () =>
                {
                    TrackError();
                    SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f, false); m_NextStep = progressionController.CurrentConfig.Back;
                };
                Act.AddAction(ActD);

                
                Act.AddAction(m_WaitNext.CreateActionWaitNext(1.5f));
            }
            // Both branches end here: after a wait of 1, the progression controller receives
            // m_NextStep as set by whichever branch ran.
            ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { progressionController.AddStep(m_NextStep, true); };

            Act.AddAction(new ActionWait(1));
            Act.AddAction(ActD);
            return Act;
        }

        /// <summary>
        /// Chooses the merge animation from the two operand boxes, and hides the counter when
        /// built. If both values are at least 10 and neither is a multiple of 10 (23 and 45), it
        /// uses SplitAndFill. Otherwise, if either value is below 10 (7 and 8, or 7 and 45),
        /// ActFill pours one box into the other. ActMoveBoxes is appended in every case; for 20 and
        /// 45 it is the only animation.
        /// </summary>
        ActionBase AnimVerif()
        {
            ActionSerie Act = new ActionSerie();

            m_CrtCpt.gameObject.SetActive(false);
            if (NeedSplit(m_VlbVerif11, m_VlbVerif21))
            {
                Act.AddAction(SplitAndFill(m_VlbVerif11 as NumBoxBase, m_VlbVerif21 as NumBoxBase));
            }
            else
            if (m_VlbVerif11.IntValue < 10 || m_VlbVerif21.IntValue < 10)
            {
                Act.AddAction(ActFill(m_VlbVerif11 as NumBoxBase, m_VlbVerif21 as NumBoxBase));
            }
            Act.AddAction(new ActionInsertActionArg<NumBoxBase, NumBoxBase>(ActMoveBoxes, m_VlbVerif11 as NumBoxBase, m_VlbVerif21 as NumBoxBase));
            return Act;
        }

        #region SplitAnim
        /// <summary>
        /// Returns true only when both values are at least 10 and neither is a multiple of 10. For
        /// example, 23 and 45 give true, while 20 and 45, 7 and 45, or 10 and 10 give false.
        /// </summary>
        bool NeedSplit(ValuableBase _vlb1, ValuableBase _vlb2)
        {
            bool ret = true;
            if (_vlb1.IntValue % 10 == 0 || _vlb2.IntValue % 10 == 0)
                ret = false;
            if (_vlb1.IntValue <= 10 && _vlb2.IntValue <= 10)
                ret = false;
            if (_vlb1.IntValue < 10 || _vlb2.IntValue < 10)
                ret = false;
            return ret;
        }

        /// <summary>
        /// The box with the smaller units digit is split and the other one is filled; on equal
        /// units the second box is split. For 23 and 45 the units 3 and 5 pick 23 to split and 45
        /// to fill, and Value starts at 68.
        /// </summary>
        ActionBase SplitAndFill(NumBoxBase _vlb1, NumBoxBase _vlb2)
        {

            ActionSerie Act = new ActionSerie();

            int vlb1Unit = _vlb1.IntValue % 10;
            int vlb2Unit = _vlb2.IntValue % 10;
            var ToSplit = default(NumBoxBase);
            var ToFill = default(NumBoxBase);
            var Pipe = default(PipeBox);


            if (vlb1Unit < vlb2Unit)
            {
                ToSplit = _vlb1;
                ToFill = _vlb2;
            }
            else
            {
                ToSplit = _vlb2;
                ToFill = _vlb1;
            }
            Pipe = ToFill.gameObject.GetComponentRecu<PipeBox>();

            int Value = _vlb1.IntValue + _vlb2.IntValue;
            ValuableBase Unit = ToSplit.SplitUnit();

            Unit.transform.SetParent(null);
            Value -= Unit.IntValue;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.QuadOut, Unit.transform.position, Pipe.transform.position, 1f);
            ActInt.m_UpdateValue += () => { Unit.transform.position = ActInt.GetValue(); };
            ActionDelegate ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { Pipe.SetVlb(Unit); };
            ActD.DoActionEvent += () => { return Pipe.IsFilling; };
            ActD.EndActionEvent += () => { GameObject.Destroy(Pipe.gameObject); };

            Act.AddAction(ActMoveBoxes(_vlb1, _vlb2));

            ActD = new ActionDelegate();
            ActD.StartActionEvent += () => {
                ToSplit.SetValue(Value, -1f);
                GameObject.Destroy(ToFill.gameObject);
            };
            Act.AddAction(ActD);
            Act.AddAction(new ActionInsertActionArg<NumBoxBase, NumBoxBase>(ActFill, Unit as NumBoxBase, ToSplit));
            return Act;
        }
        /// <summary>
        /// Slides one box beside the other over 1 with QuadOut easing. The first box moves if its
        /// value is a multiple of 10, otherwise the second box moves. The target is the other box's
        /// position shifted left by the moving box's m_lBox count plus 0.25, so 3 entries give an
        /// offset of -3.25. A null box leaves the series empty.
        /// </summary>
        ActionBase ActMoveBoxes(NumBoxBase _vlb1, NumBoxBase _vlb2)
        {

            ActionSerie Act = new ActionSerie();
            if (_vlb1 != null && _vlb2 != null)
            {

                var BoxToMove = default(NumBoxBase);
                var OtherBox = default(NumBoxBase);
                if (_vlb1.IntValue % 10 == 0)
                {
                    BoxToMove = _vlb1;
                    OtherBox = _vlb2;
                }
                else
                {
                    BoxToMove = _vlb2;
                    OtherBox = _vlb1;

                }
                Vector3 From = BoxToMove.transform.position;
                Vector3 To = OtherBox.transform.position;
                To.x -= ((BoxToMove.m_lBox.Count + 0.25f));
                ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.QuadOut, From, To, 1f);
                ActInt.m_UpdateValue += () => { BoxToMove.transform.position = ActInt.GetValue(); };
                Act.AddAction(ActInt);
            }
            return Act;
        }
        /// <summary>
        /// The box with the larger value is filled, and on equal values the first box is filled.
        /// The other box moves to the filled box's PipeBox over 1 and is handed to the pipe, and
        /// the step lasts while Pipe.IsFilling is true. For 7 and 8, the 7 box moves into the pipe
        /// of the 8 box.
        /// </summary>
        ActionBase ActFill(NumBoxBase _box1, NumBoxBase _box2)
        {
            ActionSerie Act = new ActionSerie();
            var OtherBox = default(NumBoxBase);
            var BoxToFill = default(NumBoxBase);
            if (_box1.IntValue < _box2.IntValue)
            {
                BoxToFill = _box2;
                OtherBox = _box1;
            }
            else
            {
                BoxToFill = _box1;
                OtherBox = _box2;
            }
            var Pipe = BoxToFill.gameObject.GetComponentRecu<PipeBox>();

            Vector3 From = OtherBox.transform.position;
            Vector3 To = Pipe.transform.position;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.QuadOut, From, To, 1f);
            ActInt.m_UpdateValue += () => { OtherBox.transform.position = ActInt.GetValue(); };
            ActionDelegate ActD = new ActionDelegate();
            ActD.StartActionEvent += () => { Pipe.SetVlb(OtherBox); };
            ActD.DoActionEvent += () => { return Pipe.IsFilling; };
            Act.AddAction(ActInt);
            Act.AddAction(ActD);
            return Act;
        }
        #endregion

        #endregion
        #endregion
    }
}

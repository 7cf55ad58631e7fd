/*
 * Runs a timed quiz round on two numbered boxes. ComputeConfig picks the left and right values and
 * queues ComputeTest, which shows both boxes and the equation behind a curtain, then hides them
 * and brings up the card deck and counter for the answer. Card clicks feed the counter, whose
 * change handler redraws the answer box m_VlbA, and validating the deck calls Next, which queues
 * CheckAnswer. CheckAnswer compares the counter to the sum or difference, replays the boxes with a
 * doubling or hiding animation, and reports the next step to the progression controller. Each
 * phase is an ActionSerie chain queued on actionManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.DoubleBoxBlitz2_Quiz
{
    public class DlbBoxEclairGame2 : ActivityQuizController<DoubleBoxBlitz2QuizConfig>
    {
        #region Attributs
        /// <summary>
        /// Whether the equation row m_RootEqt is shown during the display phase; copied from
        /// DspEqt.
        /// </summary>
        private bool m_DisplayEqt = true;
        /// <summary>
        /// Passed to the curtain close in the timed mode; values of zero or less switch to
        /// m_ManualCurtain instead.
        /// </summary>
        private float m_TimeDsp = 1;
        /// <summary>
        /// Operator from the config: "+" selects addition in both the check and the animation, and
        /// any other string is treated as subtraction.
        /// </summary>
        private string m_Sign = "+";
        [SerializeField]
        private Curtains m_CtnMgr = null;
        [SerializeField]
        private DeckMontessori m_Deck = null;
        [SerializeField]
        private FeedbackPlayer m_AnimEnd = null;

        [SerializeField]
        private ValuableBase m_VlbPrefab = null;
        [SerializeField]
        private GameObject m_RootEqt = null;
        [SerializeField]
        private RendererAnchor m_RALeft = null;
        [SerializeField]
        private RendererAnchor m_RARight = null;
        [SerializeField]
        private CartonCompteur m_CrtCpt = null;
        [SerializeField]
        private CompteurCartonSpot m_CtCptSpot = null;
        [SerializeField]
        private ValuableQuiz m_VlbQuizPrefab = null;
        [SerializeField]
        private GameObject m_RootVlbQuiz = null;
        [SerializeField]
        private GameObject m_RootVlbAnswer = null;
        /// <summary>
        /// Answer box, redrawn from the counter value on every change; its colliders are removed at
        /// start so it cannot be clicked.
        /// </summary>
        [SerializeField]
        private ValuableBase m_VlbA = null;
        [SerializeField]
        private RendererAnchor m_RAA = null;
        [SerializeField]
        private TextMesh m_Eqt1 = null;
        [SerializeField]
        private TextMesh m_EqtSign = null;
        [SerializeField]
        private TextMesh m_Eqt2 = null;
        [SerializeField]
        private TextMesh m_EqtA = null;
        [SerializeField]
        private TextMesh m_EqtEqual = null;
        [SerializeField]
        private ObjectWaitNext m_WaitNext;

        /// <summary>
        /// Current left and right operand boxes, destroyed and rebuilt by ComputeDices each round.
        /// </summary>
        private ValuableBase m_BoxLeft = null;
        private ValuableBase m_BoxRight = null;
        private bool m_DisplayBoxLeft = false;
        private bool m_DisplayBoxRight = false;
        /// <summary>
        /// Operands of the current round; a left value equal to twice the right switches both the
        /// answer display and the subtraction animation to the halving pattern.
        /// </summary>
        private int m_ValL = 0;
        private int m_ValR = 0;
        private ValuableQuiz m_VlbVerif = null;
        private ValuableBase m_UnitLeft = null;
        private ValuableBase m_UnitRight = null;
        [SerializeField]
        private PipeBox m_PipePrefab = null;
        private string m_Rep = "Nums";

        /// <summary>
        /// True when TimeDsp is zero or less: the curtain then waits for CurtainClicked instead of
        /// closing on a timer.
        /// </summary>
        public bool m_ManualCurtain = false;
        [SerializeField]
        private GameObject m_BtCurtain = null;
        private bool m_CurtainClicked = false;
        /// <summary>
        /// Set to true from outside to end the manual wait in ComputeTest; ComputeTest resets it to
        /// false when it shows m_BtCurtain.
        /// </summary>
        public bool CurtainClicked
        {
            get => m_CurtainClicked;
            set => m_CurtainClicked = value;
        }
        #endregion

        protected override void StartInternal()
        {
            m_Deck.GenerateDefaultDeck();
            // Clicking a card passes its valuable to the counter spot; validating queues the
            // answer check, and cancelling sets the counter back to zero.
            m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);
            m_Deck.LimitDeck(100);

            // With m_ValL == 2*m_ValR the counter value is drawn as half of a double, e.g. 3 gives
            // a box of 6 with three lit slots; otherwise the left value is drawn with m_ValL -
            // value slots hidden, e.g. L=9 and counter 4 leave 4 of 9 visible.
            m_CrtCpt.m_OnValueChange += (_val) => {
                NumBox _numBox = m_VlbA as NumBox;
                if (m_ValL == m_ValR * 2)
                {
                    SetDblValue(_numBox, _val, true);
                }
                else
                {
                    SetDblValue2(_numBox, m_ValL, m_ValL - _val);
                }
                m_RAA.Compute();
            };

            m_VlbA.gameObject.DestroyAll<BoxCollider>(true);
            m_CtnMgr.Init();
            base.StartInternal();
        }

        #region Calculation
        /// <summary>
        /// ComputeConfig blanks all five labels; ComputeTest writes the operands with "?" as the
        /// result until a correct answer replaces it.
        /// </summary>
        private void SetEqt_LL(string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
        {
            m_Eqt1.text = _eqt1;
            m_Eqt2.text = _eqt2;
            m_EqtSign.text = _eqtSign;
            m_EqtA.text = _eqtA;
            m_EqtEqual.text = _equal;
        }

        public override void ComputeConfig(DoubleBoxBlitz2QuizConfig config)
        {
            base.ComputeConfig(config);

            // Hides the answer tools and drops any actions still queued, so the new round starts
            // from the display phase.
            m_RootVlbAnswer.SetActive(false);
            m_CrtCpt.gameObject.SetActive(false);
            m_Deck.gameObject.SetActive(false);

            actionManager.Clear();
            m_VlbA.SetValue(0, 1000);
            m_VlbA.gameObject.SetActive(false);
            if (m_UnitLeft != null)
                GameObject.Destroy(m_UnitLeft.gameObject);
            if (m_UnitRight != null)
                GameObject.Destroy(m_UnitRight.gameObject);

            m_Rep = config.Rep;
            m_ManualCurtain = config.TimeDsp <= 0;
            m_TimeDsp = config.TimeDsp;
            m_VlbA.gameObject.SetActive(true);
            // Value1 and Value2 are lists split on separators; GetElt reads one entry from each.
            List<int> _l1 = AppUtils.Split(config.Value1, int.Parse, separators);
            List<int> _l2 = AppUtils.Split(config.Value2, int.Parse, separators);
            m_ValL = _l1.GetElt(false);
            m_ValR = _l2.GetElt(false);
            // A value of 0 is replaced by a random one; the integer overload of Random.Range
            // excludes the maximum, so the default range 6 to 10 yields 6 to 9.
            m_ValL = m_ValL == 0 ? UnityEngine.Random.Range(config.ValueMin, config.ValueMax) : m_ValL;
            m_ValR = m_ValR == 0 ? UnityEngine.Random.Range(config.ValueMin, config.ValueMax) : m_ValR;

            m_DisplayBoxLeft = config.DspLeft;
            m_DisplayBoxRight = config.DspRight;
            m_DisplayEqt = config.DspEqt;

            m_Sign = config.Sign;
            SetEqt_LL("", "", "", "", "");
            actionManager.Add(ComputeTest());
        }
        #endregion

        #region
        /// <summary>
        /// Resets anchor scale and position (x = -5 and 5) before rebuilding, so a previous round's
        /// layout does not carry over to the new boxes.
        /// </summary>
        private void ComputeDices(int _val1, int _val2)
        {
            m_RALeft.transform.localScale = Vector3.one;
            m_RARight.transform.localScale = Vector3.one;
            m_RALeft.transform.localPosition = new Vector3(-5, 0, 0);
            m_RARight.transform.localPosition = new Vector3(5, 0, 0);

            if (m_BoxLeft != null)
                UnityEngine.GameObject.Destroy(m_BoxLeft.gameObject);
            if (m_BoxRight != null)
                UnityEngine.GameObject.Destroy(m_BoxRight.gameObject);

            ValuableBase _prefab = m_VlbPrefab;
            m_BoxLeft = instantiator.InstantiatePrefabForComponent<ValuableBase>(_prefab);
            m_BoxLeft.SetValue(_val1, 1000);
            m_BoxLeft.transform.SetParent(m_RALeft.transform);
            m_BoxLeft.transform.localScale = Vector3.one;
            m_BoxLeft.transform.localPosition = Vector3.zero;

            m_BoxRight = instantiator.InstantiatePrefabForComponent<ValuableBase>(_prefab);
            m_BoxRight.SetValue(_val2, 1000);
            m_BoxRight.transform.SetParent(m_RARight.transform);
            m_BoxRight.transform.localScale = Vector3.one;
            m_BoxRight.transform.localPosition = Vector3.zero;

            // Colliders are removed so the displayed boxes cannot be clicked.
            m_BoxRight.gameObject.DestroyAll<BoxCollider>(true);
            m_BoxLeft.gameObject.DestroyAll<BoxCollider>(true);
            m_RALeft.Compute();
            m_RARight.Compute();
          

            // Hidden boxes are scaled to zero after the anchors are computed, so they still exist
            // in place for the reveal animation to grow them back to full size.
            if (!m_DisplayBoxLeft)
                m_BoxLeft.transform.localScale = Vector3.zero;
            if (!m_DisplayBoxRight)
                m_BoxRight.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Splits a value into a box of 5 and a box of the remainder stacked 2.5 units above it,
        /// e.g. 8 gives 5 and 3; for values of 5 or less only the 5 box is built and _vX comes back
        /// null. The root's previous children are cleared first.
        /// </summary>
        private void ComputeDice_LL(int _val1, GameObject _root, ref ValuableBase _v5, ref ValuableBase _vX)
        {
            _root.ClearAllChild();
            int v5 = 5, vX = _val1 - 5;
            ValuableBase _prefab = m_VlbPrefab;

            _v5 = instantiator.InstantiatePrefabForComponent<ValuableBase>(_prefab);
            _v5.SetValue(v5, 1000);
            _v5.transform.SetParent(_root.transform);
            _v5.transform.localScale = Vector3.one;
            _v5.transform.localPosition = Vector3.zero;
            if (vX > 0)
            {
                _vX = instantiator.InstantiatePrefabForComponent<ValuableBase>(_prefab);
                _vX.SetValue(vX, 1000);
                _vX.transform.SetParent(_root.transform);
                _vX.transform.localScale = Vector3.one;
                _vX.transform.localPosition = new Vector3(0, 5.0f / 2.0f, 0);
            }
            else
            {
                _vX = null;
            }
        }
        #endregion

        /// <summary>
        /// Display phase: close the curtain, lay out the equation and boxes behind it, open it,
        /// hide the star bar, close it again after the timed or manual wait, then show the deck,
        /// counter and answer box with the counter at zero.
        /// </summary>
        private ActionBase ComputeTest()
        {
            ActionSerie _actS = new ActionSerie();
            {
                ActionDelegate _act = new ActionDelegate();
                _act.StartActionEvent += () => {
                };
                _actS.AddAction(_act);
            }
            _actS.AddAction(m_CtnMgr.Close_LL(0, false, true));
            {
                ActionDelegate _act = new ActionDelegate();
                _act.StartActionEvent += () => {
                    SetEqt_LL(m_ValL.ToString(), m_Sign, m_ValR.ToString(), "?");
                    m_RootVlbQuiz.ClearAllChild();
                    ComputeDices(m_ValL, m_ValR);
                    m_RootEqt.SetActive(m_DisplayEqt);
                };
                _actS.AddAction(_act);
            }
            _actS.AddAction(m_CtnMgr.Open_LL(true, true));
            _actS.AddAction(ActionStarBarSetVisible(false));
            // The manual step keeps running while DoActionEvent returns true, so it lasts until
            // CurtainClicked becomes true; the button is hidden again when the step ends.
            if (m_ManualCurtain)
            {
                ActionDelegate _act = new ActionDelegate();
                _act.StartActionEvent += () => {
                    m_BtCurtain.SetActive(true);
                    m_CurtainClicked = false;
                };
                _act.DoActionEvent += () => {
                    return !m_CurtainClicked;
                };
                _act.EndActionEvent += () => {
                    m_BtCurtain.SetActive(false);
                };
                _actS.AddAction(_act);
                _actS.AddAction(m_CtnMgr.Close_LL(0, false, true));
            }
            else
            {
                _actS.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, true, true));
            }
            {
                ActionDelegate _act = new ActionDelegate();
                _act.StartActionEvent += () => {
                    m_Deck.gameObject.SetActive(true);
                    m_CrtCpt.gameObject.SetActive(true);

                    m_RootVlbAnswer.SetActive(true);
                    m_VlbA.transform.localPosition = Vector3.zero;
                    m_CrtCpt.SetValue(0);
                };
                _actS.AddAction(_act);
            }
            return _actS;
        }

        /// <summary>
        /// Replaces the children of m_RootVlbQuiz with a new ValuableQuiz at scale zero, kept in
        /// m_VlbVerif.
        /// </summary>
        private void NewVlbQuiz()
        {
            m_RootVlbQuiz.ClearAllChild();
            m_VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_VlbQuizPrefab);
            m_VlbVerif.transform.SetParent(m_RootVlbQuiz.transform);
            m_VlbVerif.transform.localPosition = Vector3.zero;
            m_VlbVerif.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Deck validate callback; the check itself runs through the action queue.
        /// </summary>
        public void Next()
        {
            actionManager.Add(CheckAnswer());
        }

        public void ResetCompteur()
        {
            m_CrtCpt.SetValue(0);
        }

        private ActionBase CheckAnswer()
        {
            ActionSerie _actS = new ActionSerie();
            {
                ActionDelegate _act = new ActionDelegate();
                _act.StartActionEvent += () => {
                    m_Deck.gameObject.SetActive(false);
                };
                _actS.AddAction(_act);
            }
            _actS.AddAction(m_CtnMgr.Open_LL(false, true));
            _actS.AddAction(ActionStarBarSetVisible(true));
            _actS.AddAction(new ActionWait(1));
            {
                ActionDelegate _act = new ActionDelegate();
                _act.StartActionEvent += () => {
                    NewVlbQuiz();
                };
                _actS.AddAction(_act);
            }
            _actS.AddAction(new ActionInsertActionArg<string>(AnimVerif, m_Sign));
            ActionDelegate _actD;
            // The expected result and the counter value are read when the sequence is built, not
            // when it runs: 6 and 9 expect 15 with "+", and -3 with any other sign.
            int _res = m_Sign == "+" ? m_ValL + m_ValR : m_ValL - m_ValR;
            if (_res == m_CrtCpt.CurrentValue)
            {
                // On a match the result label shows the answer, the next step becomes 1 and the
                // sequence waits until m_AnimEnd has finished.
                _actS.AddAction(() =>
                {
                    m_EqtA.text = m_CrtCpt.CurrentValue.ToString();
                });
                _actD = new ActionDelegate();

                _actD.StartActionEvent += () => {
                    m_NextStep = 1;
                };
                _actS.AddAction(new ActionWait(0.5f));
                _actS.AddAction(_actD);
                _actD = new ActionDelegate();
                _actD.StartActionEvent += () => {
                    m_AnimEnd.Play();
                };
                _actD.DoActionEvent += () => {
                    return !m_AnimEnd.HasFinished();
                };
                _actS.AddAction(_actD);
            }
            else
            {
                // On a mismatch the error is tracked and notified, the next step becomes the
                // current config's Back value, and the round then waits through m_WaitNext.
                _actD = new ActionDelegate();

                _actD.StartActionEvent += () => {
                    TrackError();
                    ErrorNotifier.Notify();
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                _actS.AddAction(_actD);

                _actS.AddAction(m_WaitNext.CreateActionWaitNext(1.5f));
            }
            // Both branches end by reporting m_NextStep to the progression controller after a
            // one-second wait.
            _actD = new ActionDelegate();

            _actD.StartActionEvent += () => {
                progressionController.AddStep(m_NextStep, true);
            };
            _actS.AddAction(new ActionWait(1));
            _actS.AddAction(_actD);
            return _actS;
        }

        /// <summary>
        /// Inserted into CheckAnswer's sequence with m_Sign as its argument.
        /// </summary>
        private ActionBase AnimVerif(string _sign)
        {
            ActionSerie _actS = new ActionSerie();
            if (_sign == "+")
            {
                _actS.AddAction(AnimVerifAddition());
            }
            else
            {
                _actS.AddAction(AnimVerifSoustraction());
            }
            return _actS;
        }

        /// <summary>
        /// Grows any hidden operand box from 0 to full scale with an elastic ease over 0.7 s, then
        /// waits 0.5 s; when both boxes are shown the series is empty.
        /// </summary>
        private ActionBase AnimVerifAddition()
        {
            ActionSerie _actS = new ActionSerie();
            if (!m_DisplayBoxLeft || !m_DisplayBoxRight)
            {
                var ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.ElasticOut, 0, 1, 0.7f);
                ActInt.m_UpdateValue += () => {
                    if (!m_DisplayBoxLeft)
                        m_BoxLeft.transform.localScale = Vector3.one * ActInt.GetValue();
                    if (!m_DisplayBoxRight)
                        m_BoxRight.transform.localScale = Vector3.one * ActInt.GetValue();
                };
                _actS.AddAction(ActInt);
                _actS.AddAction(new ActionWait(0.5f));
            }
            return _actS;
        }

        /// <summary>
        /// Reveals the left box if it is hidden, while the right box keeps its display state, then
        /// blinks the left box: as halves of a double when m_ValL == 2*m_ValR, otherwise with
        /// m_ValR slots hidden.
        /// </summary>
        private ActionBase AnimVerifSoustraction()
        {
            ActionSerie _actS = new ActionSerie();
            if (!m_DisplayBoxLeft)
            {
                var ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.ElasticOut, 0, 1, 0.7f);
                ActInt.m_UpdateValue += () => {
                    if (!m_DisplayBoxLeft)
                        m_BoxLeft.transform.localScale = Vector3.one * ActInt.GetValue();
                };
                _actS.AddAction(ActInt);
                _actS.AddAction(new ActionWait(0.5f));
            }

            NumBox _numBox = m_BoxLeft as NumBox;
            if (m_ValL == m_ValR * 2)
            {
                _actS.AddAction(ActFxDblBox(_numBox));
            }
            else
            {
                _actS.AddAction(ActFxDblBox2(_numBox));
            }
            return _actS;
        }

        /// <summary>
        /// Alternates four times between the halved pattern and the full value at 0.3 s steps,
        /// ending on the halved pattern; e.g. L=8 switches between four lit slots at indices 0, 2,
        /// 4, 6 and all eight.
        /// </summary>
        private ActionBase ActFxDblBox(NumBox _box)
        {
            ActionSerie _actS = new ActionSerie();
            List<Box> _lBox = _box.m_lBox;
            int Value = m_ValL;
            for (int i = 0; i < 4; i++)
            {
                _actS.AddAction(() => {
                    SetDblValue(_box, Mathf.FloorToInt(Value / 2), true);
                });
                _actS.AddAction(new ActionWait(0.3f));
                _actS.AddAction(() => {
                    SetDblValue(_box, Value, false);
                });
                _actS.AddAction(new ActionWait(0.3f));
            }
            _actS.AddAction(() => {
                SetDblValue(_box, Mathf.FloorToInt(Value / 2), true);
            });
            return _actS;
        }

        /// <summary>
        /// Same blink as ActFxDblBox, alternating the left value with m_ValR slots hidden and the
        /// full left value; e.g. 9 and 4 toggle between 5 and 9 visible slots.
        /// </summary>
        private ActionBase ActFxDblBox2(NumBox _box)
        {
            ActionSerie _actS = new ActionSerie();
            List<Box> _lBox = _box.m_lBox;
            for (int i = 0; i < 4; i++)
            {
                _actS.AddAction(() => {
                    SetDblValue2(_box, m_ValL, m_ValR);
                });
                _actS.AddAction(new ActionWait(0.3f));
                _actS.AddAction(() => {
                    _box.SetValue(m_ValL, -1);
                });
                _actS.AddAction(new ActionWait(0.3f));
            }
            _actS.AddAction(() => {
                SetDblValue2(_box, m_ValL, m_ValR);
            });
            return _actS;
        }

        /// <summary>
        /// In half mode the box holds _value*2, and each inner Box shows ten slots with only
        /// floor(m_Value/2) lit at indices 0, 2, 4 and on; e.g. Boxes of 10 and 4 light 5 and 2.
        /// Slots 0 to 9 are addressed directly, so each Box needs at least ten.
        /// </summary>
        private void SetDblValue(NumBox _box, int _value, bool _half)
        {
            if (_half)
            {
                _box.SetValue(_value * 2, -1);
                List<Box> _lBox = _box.m_lBox;
                for (int i = 0; i < _lBox.Count; i++)
                {
                    Box _b = _lBox[i];
                    int _nb = Mathf.FloorToInt(_b.m_Value / 2);
                    _b.SetDisplayValue(10);
                    for (int j = 0; j < 10; j++)
                    {
                        _b.GetSlot(j).SetActive(false);
                    }
                    for (int j = 0; j < _nb; j++)
                    {
                        _b.GetSlot(j * 2).SetActive(true);
                    }
                }
            }
            else
            {
                _box.SetValue(_value, -1);
            }
        }

        /// <summary>
        /// Sets the box to _value and hides _hide slots across its Boxes in order. Within a Box of
        /// value v, the even slots (ceil(v/2) of them) are hidden first and then the odd ones: for
        /// v=10, slots 0, 2, 4, 6, 8 and then 1, 3, 5, 7, 9. A Box of value 0 runs no iterations,
        /// so the modulo by _nbM = 0 is never reached; a _hide of zero or less hides nothing.
        /// </summary>
        private void SetDblValue2(NumBox _box, int _value, int _hide)
        {
            _box.SetValue(_value, -1);
            List<Box> _lBox = _box.m_lBox;
            int _nbR = _hide;
            for (int i = 0; i < _lBox.Count; i++)
            {
                Box _b = _lBox[i];
                var _v = _b.m_Value;
                int _nbM = Mathf.CeilToInt(_v / 2.0f);
                for (int j = 0; j < Mathf.Min(_nbR, _v); j++)
                {
                    _b.GetSlot(j % _nbM * 2 + Mathf.FloorToInt(j / _nbM)).SetActive(false);
                }
                // Carries the count still to hide on to the next Box and stops once none is left.
                _nbR -= _v;
                if (_nbR <= 0)
                {
                    break;
                }
            }
        }
    }
}

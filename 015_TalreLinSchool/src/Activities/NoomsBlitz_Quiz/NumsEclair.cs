/*
 * Runs a timed addition quiz. Each round shows two values as boxes beside an equation made of the
 * two addends and the unknown-variable literal. The curtains then close after a configured time,
 * and the player builds the sum on a counter with a card deck. Rounds are driven by action series
 * queued on actionManager: ComputeConfig queues the display sequence, and the deck's validate
 * callback queues CheckAnswer. CheckAnswer reopens the curtains, grows any hidden box, stacks the
 * smaller box onto the larger one next to the answer, and advances the progression by 1 on a
 * correct sum or by the config's Back value otherwise.
 */
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Activities.NoomsBlitz_Quiz;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NoomsBlitz_Quiz
{
    /// <summary>
    /// Per-round settings read by ComputeConfig: the two addends, which boxes and whether the
    /// equation are shown, and the display time.
    /// </summary>
    public class SglNumsEclairQuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int Value1 { get; set; }
        public int Value2 { get; set; }
        public float TimeDsp { get; set; }
        public bool DspLeft { get; set; }
        public bool DspRight { get; set; }
        public bool DspEqt { get; set; }
        /// <summary>
        /// The defaults give a round of 6 + 9 with both boxes and the equation visible and TimeDsp
        /// 1.
        /// </summary>
        public SglNumsEclairQuizConfig()
        {
            DspLeft = true;
            DspRight = true;
            DspEqt = true;
            Value1 = 6;
            Value2 = 9;
            ValueMin = 6;
            ValueMax = 10;
            TimeDsp = 1;
        }
    }

    /// <summary>
    /// Most scene changes happen inside queued actions, so they play in order with the curtain
    /// animations.
    /// </summary>
    public class NumsEclair : ActivityQuizController<SglNumsEclairQuizConfig>
    {
        [SerializeField]
        private Curtains m_CtnMgr;
        [SerializeField]
        private DeckMontessori m_Deck;
        [SerializeField]
        private FeedbackPlayer m_AnimEnd;
        [SerializeField]
        private ValuableBase m_VlbPrefab;

        [SerializeField]
        private GameObject m_RootEqt;
        [SerializeField]
        private RendererAnchor m_RALeft;
        [SerializeField]
        private RendererAnchor m_RARight;
        [SerializeField]
        private CartonCompteur m_CrtCpt;
        [SerializeField]
        private CompteurCartonSpot m_CtCptSpot;
        [SerializeField]
        private ValuableQuiz m_VlbQuizPrefab;
        [SerializeField]
        private GameObject m_RootVlbQuiz;
        [SerializeField]
        private GameObject m_RootVlbAnswer;
        [SerializeField]
        private ValuableBase m_VlbA;


        [SerializeField]
        private TextMesh m_Eqt1;
        [SerializeField]
        private TextMesh m_EqtSign;
        [SerializeField]
        private TextMesh m_Eqt2;
        [SerializeField]
        private TextMesh m_EqtA;
        [SerializeField]
        private TextMesh m_EqtEqual;
        [SerializeField]
        private ObjectWaitNext m_WaitNext;


        /// <summary>
        /// The current round's two boxes; ComputeDices rebuilds them each round and AnimVerif reads
        /// them.
        /// </summary>
        private ValuableBase m_BoxLeft;
        private ValuableBase m_BoxRight;
        /// <summary>
        /// False means that side's anchor is scaled to zero until AnimVerif grows it back during
        /// checking.
        /// </summary>
        private bool m_DisplayBoxLeft;
        private bool m_DisplayBoxRight;
        private int m_ValL;
        private int m_ValR;
        private ValuableQuiz m_VlbVerif;
        private bool m_DisplayEqt = true;
        /// <summary>
        /// Copied from TimeDsp and passed to the second curtain close in ComputeTest.
        /// </summary>
        private float m_TimeDsp = 1F;

        #region Start
        /// <summary>
        /// Wires the deck. Clicking a card passes its valuable to the counter spot, validate checks
        /// the answer and cancel zeroes the counter. The deck is limited with LimitDeck(10).
        /// </summary>
        protected override void StartInternal()
        {
            m_Deck.GenerateDefaultDeck();
            m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);
            m_Deck.LimitDeck(10);
            // Keeps the answer valuable m_VlbA showing the counter's current value.
            m_CrtCpt.m_OnValueChange += (int _val) =>
            {
                m_VlbA.SetValue(_val, 1000);
            };
            // Calls DestroyAll<BoxCollider> on m_VlbA, as is done for the round boxes.
            m_VlbA.gameObject.DestroyAll<BoxCollider>();
            m_CtnMgr.Init();
            // The base start runs last, after the deck, counter and curtains are set up.
            base.StartInternal();
        }
        #endregion



        /// <summary>
        /// Fills the five equation texts; passing empty strings everywhere, as ComputeConfig does,
        /// blanks the equals sign too.
        /// </summary>
        private void SetEqt_LL(string _eqt1, string _eqtSign, string _eqt2, string _eqtA, string _equal = "=")
        {
            m_Eqt1.text = _eqt1;
            m_Eqt2.text = _eqt2;
            m_EqtSign.text = _eqtSign;
            m_EqtA.text = _eqtA;
            m_EqtEqual.text = _equal;
        }

        #region Compute Actions
        /// <summary>
        /// Resets the scene for a new round: the answer area, counter and deck are hidden, pending
        /// actions dropped, config values copied and the display sequence queued. The boxes and
        /// equation text are built only when that sequence runs.
        /// </summary>
        public override void ComputeConfig(SglNumsEclairQuizConfig config)
        {
            base.ComputeConfig(config);
            m_RootVlbAnswer.SetActive(false);
            m_CrtCpt.gameObject.SetActive(false);
            m_Deck.gameObject.SetActive(false);
            // Drops actions still queued from the previous round before queuing the new one.
            actionManager.Clear();
            m_ValL = config.Value1;
            m_ValR = config.Value2;
            m_DisplayBoxLeft = config.DspLeft;
            m_DisplayBoxRight = config.DspRight;
            m_DisplayEqt = config.DspEqt;
            m_TimeDsp = config.TimeDsp;
            SetEqt_LL("", "", "", "", "");
            actionManager.Add(ComputeTest());
        }

        /// <summary>
        /// Destroys any previous boxes first, so each round has one pair. For hidden sides the
        /// anchors are scaled to zero, not the boxes, so AnimVerif can reveal them by scaling the
        /// anchor back to 1. A visible anchor's scale is left as it is.
        /// </summary>
        private void ComputeDices(int _val1, int _val2)
        {
            if (m_BoxLeft != null)
            {
                Destroy(m_BoxLeft.gameObject);
            }
            if (m_BoxRight != null)
            {
                Destroy(m_BoxRight.gameObject);
            }
            m_BoxLeft = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            m_BoxLeft.SetValue(_val1, 1000);
            m_BoxLeft.transform.SetParent(m_RALeft.transform);
            m_BoxLeft.transform.localScale = Vector3.one;
            m_BoxLeft.transform.localPosition = Vector3.zero;
            m_BoxRight = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            m_BoxRight.SetValue(_val2, 1000);
            m_BoxRight.transform.SetParent(m_RARight.transform);
            m_BoxRight.transform.localScale = Vector3.one;
            m_BoxRight.transform.localPosition = Vector3.zero;
            m_BoxRight.gameObject.DestroyAll<BoxCollider>();
            m_BoxLeft.gameObject.DestroyAll<BoxCollider>();
            if (!m_DisplayBoxLeft)
            {
                m_RALeft.transform.localScale = Vector3.zero;
            }
            if (!m_DisplayBoxRight)
            {
                m_RARight.transform.localScale = Vector3.zero;
            }
        }



        /// <summary>
        /// Clears _root, then splits _val1 into a box of 5 and, 2.5 above it, a box holding the
        /// rest: 8 gives 5 and 3. The first box is always set to 5, even when _val1 is below 5, in
        /// which case _vX is set to null.
        /// </summary>
        private void ComputeDice_LL(int _val1, GameObject _root, ref ValuableBase _v5, ref ValuableBase _vX)
        {
            _root.ClearAllChild();
            int _v1 = 5;
            int _v2 = _val1 - 5;
            ValuableBase _v = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            _v.SetValue(_v1, 1000);
            _v.transform.SetParent(_root.transform);
            _v.transform.localScale = Vector3.one;
            _v.transform.localPosition = Vector3.zero;
            _v5 = _v;
            if (_v2 > 0)
            {
                ValuableBase _v5d = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
                _v5d.SetValue(_v2, 1000);
                _v5d.transform.SetParent(_root.transform);
                _v5d.transform.localScale = Vector3.one;
                _v5d.transform.localPosition = new Vector3(0, 2.5f, 0);
                _vX = _v5d;
            }
            else
            {
                _vX = null;
            }
        }
        #endregion

        #region Test
        /// <summary>
        /// Display sequence for a round: close the curtains, build the equation and boxes while
        /// hidden, open to show them and hide the star bar, close again, then show the deck,
        /// counter and answer area with the counter at 0.
        /// </summary>
        private ActionBase ComputeTest()
        {
            ActionSerie act = new ActionSerie();
            act.AddAction(new ActionDelegate()
            {
                StartActionEvent = () =>
                {

                }
            });

            // This close passes 0 as its first argument; the later close passes m_TimeDsp.
            act.AddAction(m_CtnMgr.Close_LL(0, false, true));
            act.AddAction(new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    SetEqt_LL(m_ValL.ToString(), "+", m_ValR.ToString(), EquationQuizUtility.UnknownVariableLiteral, "=");
                    // Removes the verification object left in m_RootVlbQuiz from the previous
                    // round.
                    m_RootVlbQuiz.ClearAllChild();
                    ComputeDices(m_ValL, m_ValR);
                    m_RootEqt.SetActive(m_DisplayEqt);
                }
            });
            act.AddAction(m_CtnMgr.Open_LL(true, true));
            act.AddAction(ActionStarBarSetVisible(false));

            act.AddAction(m_CtnMgr.Close_LL(m_TimeDsp, true, true));
            act.AddAction(new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    m_Deck.gameObject.SetActive(true);
                    m_CrtCpt.gameObject.SetActive(true);
                    m_RootVlbAnswer.SetActive(true);
                    // m_VlbA is moved back to its local origin because AnimVerif moved it to world
                    // x = 1 in the previous round.
                    m_VlbA.transform.localPosition = Vector3.zero;
                    m_CrtCpt.SetValue(0);
                }
            });
            return act;
        }

        /// <summary>
        /// Creates the quiz valuable at scale zero under m_RootVlbQuiz and keeps it in m_VlbVerif.
        /// </summary>
        private void NewVlbQuiz()
        {
            m_RootVlbQuiz.ClearAllChild();
            m_VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_VlbQuizPrefab);
            m_VlbVerif.transform.SetParent(m_RootVlbQuiz.transform);
            m_VlbVerif.transform.localPosition = Vector3.zero;
            m_VlbVerif.transform.localScale = Vector3.zero;
        }

        #endregion Test

        #region Answer
        /// <summary>
        /// Deck validate callback; queues CheckAnswer behind any running actions.
        /// </summary>
        public void Next()
        {
            actionManager.Add(CheckAnswer());
        }

        public void ResetCompteur()
        {
            m_CrtCpt.SetValue(0);
        }
        /// <summary>
        /// The branch is chosen when this series is built, so the counter value at validation
        /// decides it. The answer text set later reads the counter again when its action runs.
        /// </summary>
        private ActionBase CheckAnswer()
        {
            ActionSerie act = new ActionSerie();
            act.AddAction(new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    m_Deck.gameObject.SetActive(false);
                }
            });


            act.AddAction(m_CtnMgr.Open_LL(false, true));
            act.AddAction(ActionStarBarSetVisible(true));

            act.AddAction(new ActionWait(1));
            act.AddAction(new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    NewVlbQuiz();
                }
            });

            // AnimVerif is handed over as a method rather than called while CheckAnswer is built;
            // AnimVerif reads box positions as it builds its moves.
            act.AddAction(new ActionInsertAction(AnimVerif));

            ActionDelegate actFbk;
            // Example: boxes 6 and 9 with the counter at 15 take the success branch; a counter at
            // 14 takes the error branch.
            if (m_ValL + m_ValR == m_CrtCpt.CurrentValue)
            {
                act.AddAction(() =>
                {
                    m_EqtA.text = m_CrtCpt.CurrentValue.ToString();
                });
                act.AddAction(new ActionWait(0.5f));
                act.AddAction(new ActionDelegate()
                {
                    StartActionEvent = () =>
                    {
                        m_NextStep = 1;
                    }
                });
                var actEnd = new ActionDelegate()
                {
                    StartActionEvent = () =>
                    {
                        m_AnimEnd.Play();
                    }
                };
                // The end step keeps running while DoActionEvent returns true, here until
                // m_AnimEnd reports it has finished.
                actEnd.DoActionEvent += () =>
                    {
                        return !m_AnimEnd.HasFinished();
                    };
                act.AddAction(actEnd);
            }
            else
            {
                act.AddAction(new ActionDelegate()
                {
                    StartActionEvent = () =>
                    {
                        TrackError();
                        ErrorNotifier.Notify();
                        // On error the next step comes from the current config's Back value
                        // instead of 1.
                        m_NextStep = progressionController.CurrentConfig.Back;
                    }
                });
                act.AddAction(m_WaitNext.CreateActionWaitNext(1.5f));
            }
            // Common tail for both branches: after a 1-second wait, the progression advances by
            // m_NextStep.
            actFbk = new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    progressionController.AddStep(m_NextStep, true);
                },
            };

            act.AddAction(new ActionWait(1f));
            act.AddAction(actFbk);
            return act;
        }

        /// <summary>
        /// Reveal-and-stack animation. Hidden anchors grow from 0 to 1 over 0.5 in parallel. After
        /// a wait, the smaller box moves on top of the larger and is parented to it. Finally the
        /// larger box moves to world x = -1 while m_VlbA moves to x = 1.
        /// </summary>
        private ActionBase AnimVerif()
        {
            ActionSerie act = new ActionSerie();


            ActionParallel actPar = new ActionParallel();
            if (!m_DisplayBoxLeft)
            {
                ActionInterpolate ActIntLeft = new ActionInterpolate(Ease.SineOut, 0, 1, 0.5f);
                ActIntLeft.m_UpdateValue += () =>
                {
                    m_RALeft.transform.localScale = Vector3.one * ActIntLeft.GetValue();
                };
                actPar.AddAction(ActIntLeft);
            }
            if (!m_DisplayBoxRight)
            {
                ActionInterpolate ActIntRight = new ActionInterpolate(Ease.SineOut, 0, 1, 0.5f);
                ActIntRight.m_UpdateValue += () =>
                {
                    m_RARight.transform.localScale = Vector3.one * ActIntRight.GetValue();
                };
                actPar.AddAction(ActIntRight);
            }

            // If both boxes were displayed, this parallel step holds no actions.
            act.AddAction(actPar);
            act.AddAction(new ActionWait(1));






            // On a tie the left box counts as the larger, and the right one is moved.
            ValuableBase VlbMin = m_BoxLeft.IntValue >= m_BoxRight.IntValue ? m_BoxRight : m_BoxLeft;
            ValuableBase VlbMax = m_BoxLeft.IntValue >= m_BoxRight.IntValue ? m_BoxLeft : m_BoxRight;

            Vector3 posMin = VlbMin.transform.position;
            // The target lies IntValue units above the larger box: with 6 and 9, the 6 box goes to
            // 9 units above the 9 box.
            Vector3 posMax = VlbMax.transform.position + new Vector3(0, VlbMax.IntValue, 0);
            ActionInterpolateVec3 ActIntMove = new ActionInterpolateVec3(Ease.ExpoInOut, posMin, posMax, 0.5f);
            ActIntMove.m_UpdateValue += () =>
            {
                VlbMin.transform.position = ActIntMove.GetValue();
            };
            act.AddAction(ActIntMove);
            act.AddAction(new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    // Parenting makes the smaller box follow the larger one during the next move.
                    VlbMin.transform.SetParent(VlbMax.transform);
                }
            });


            // Captured when AnimVerif is built; the larger box does not move before this step, so
            // the value still holds when the step runs.
            Vector3 MaxPos0 = VlbMax.transform.position;
            Vector3 MaxPos1 = MaxPos0;
            MaxPos1.x = -1;
            ActionInterpolateVec3 ActIntM2 = new ActionInterpolateVec3(Ease.ExpoInOut, MaxPos0, MaxPos1, 0.5f);
            ActIntM2.m_UpdateValue += () =>
            {
                VlbMax.transform.position = ActIntM2.GetValue();
            };

            Vector3 VlbPos0 = m_VlbA.transform.position;
            Vector3 VlbPos1 = VlbPos0;
            VlbPos1.x = 1;
            ActionInterpolateVec3 ActIntM3 = new ActionInterpolateVec3(Ease.ExpoInOut, VlbPos0, VlbPos1, 0.5f);
            ActIntM3.m_UpdateValue += () =>
            {
                m_VlbA.transform.position = ActIntM3.GetValue();
            };
            ActionParallel actPar2 = new ActionParallel();
            actPar2.AddAction(ActIntM2);
            actPar2.AddAction(ActIntM3);



            act.AddAction(actPar2);
            act.AddAction(new ActionWait(0.5f));
            return act;
        }


        /// <summary>
        /// Moves _vlb over 0.35 to 2 units above the PipeBox inside _vQuiz, detaches it and gives
        /// it to the quiz with SetAnswer, then waits while the PipeBox reports IsFilling.
        /// </summary>
        private ActionBase AnimVerif_LL(ValuableQuiz _vQuiz, ValuableBase _vlb)
        {
            ActionSerie act = new ActionSerie();
            PipeBox PB = _vQuiz.gameObject.GetComponentRecu<PipeBox>();
            Vector3 posVlb = _vlb.transform.position;
            Vector3 targetPos = PB.transform.position;
            targetPos.y += 2;

            ActionInterpolateVec3 ActInt1 = new ActionInterpolateVec3(Ease.ExpoInOut, posVlb, targetPos, 0.35f);
            ActInt1.m_UpdateValue += () =>
            {
                _vlb.transform.position = ActInt1.GetValue();
            };
            ActionDelegate Act2 = new ActionDelegate()
            {
                StartActionEvent = () =>
                {
                    _vlb.transform.SetParent(null);
                    _vQuiz.SetAnswer(_vlb);
                }
            };

            ActionDelegate Act3 = new ActionDelegate();
            // Keeps the series waiting for as long as this returns true, like the end-animation
            // step in CheckAnswer.
            Act3.DoActionEvent += () =>
                {
                    return PB.IsFilling;
                };


            act.AddAction(ActInt1);
            act.AddAction(Act2);
            act.AddAction(Act3);
            return act;
        }

        #endregion Answer
    }
}

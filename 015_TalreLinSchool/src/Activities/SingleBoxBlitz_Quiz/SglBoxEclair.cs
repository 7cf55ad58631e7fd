/*
 * Runs one round of an addition quiz. Two operands, fixed or random, are shown as value boxes with
 * an equation behind curtains, and the pupil builds the sum on a counter using a deck; the answer
 * is then checked with an animation that moves both boxes into a quiz object. ComputeConfig clears
 * the action manager and queues the setup series from ComputeTest. The deck's validate callback
 * queues CheckAnswer, which picks the success or failure path, queues AnimVerif and ends by adding
 * a progression step. Operands, box references, display flags and the next step live in fields
 * shared by these series.
 */
using UnityEngine;

using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using Zenject;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using UnityEngine.Events;
using TalreLin.School.Core.Valuables.Scripts;
using System;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.NumBox;
using VALROVIA.Core.Math;
using TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Activities.CardBlitz_Quiz;

namespace TalreLin.School.Activities.SingleBoxBlitz_Quiz
{
    public class SglBoxEclair : ActivityQuizController<SingleBoxBlitzQuizConfig>
    {



        /***********************************
         *         INJECT
         * ***********************************/
        [Inject] TeacherMode mTeacherModeMgr = null;



        /***********************************
         *          UNITY
         ***********************************/
        [SerializeField] Curtains       m_CtnMgr;
        /// <summary>
        /// Deck whose card clicks feed m_CtCptSpot and whose validate and cancel callbacks drive
        /// Next and ResetCompteur; these are wired once in StartInternal.
        /// </summary>
        [SerializeField] DeckMontessori m_Deck;
        [SerializeField] FeedbackPlayer m_AnimEnd;
        [SerializeField] ValuableBase   m_VlbPrefab;
        [SerializeField] GameObject     m_RootEqt;
        [SerializeField] RendererAnchor m_RALeft;
        [SerializeField] RendererAnchor m_RARight;

        /// <summary>
        /// Counter holding the pupil's answer; CheckAnswer compares its CurrentValue with m_ValL +
        /// m_ValR, and each change is mirrored into m_VlbA.
        /// </summary>
        [SerializeField] CartonCompteur m_CrtCpt;
        [SerializeField] CompteurCartonSpot m_CtCptSpot;

        /// <summary>
        /// Prefab for the verification object, which NewVlbQuiz creates fresh under m_RootVlbQuiz
        /// for every check.
        /// </summary>
        [SerializeField] ValuableQuiz   m_VlbQuizPrefab;
        [SerializeField] GameObject     m_RootVlbQuiz;
        [SerializeField] GameObject     m_RootVlbAnswer;
        [SerializeField] ValuableBase   m_VlbA;





        /***********************************
         *        UNITY LABEL
         ***********************************/
        [SerializeField] TextMesh  m_Eqt1;
        [SerializeField] TextMesh  m_EqtSign;
        [SerializeField] TextMesh  m_Eqt2;
        [SerializeField] TextMesh  m_EqtA;
        [SerializeField] TextMesh  m_EqtEqual;





        /***********************************
         *       UNITY OBJ ANIM
         ***********************************/
        [SerializeField] ObjectWaitNext m_WaitNext = default;






        #region UNITY STATE MACHINE
        /// <summary>
        /// Wires the deck and counter callbacks once, before base.StartInternal; the deck limit of
        /// 10 set here is replaced by the config's DeckLimit in ComputeConfig.
        /// </summary>
        protected override void StartInternal()
        {
            m_Deck.GenerateDefaultDeck();
            m_Deck.AddOnClickCarton<ValuableBase>(m_CtCptSpot.SetVlb);
            m_Deck.AddOnValidate(Next);
            m_Deck.AddOnCancel(ResetCompteur);
            m_Deck.LimitDeck(10);

            // Keeps the answer box m_VlbA showing the counter's value as it changes.
            m_CrtCpt.m_OnValueChange += (int _val) => { m_VlbA.SetValue(_val); };

            m_CtnMgr.Init();
            base.StartInternal();
        }
        #endregion






        /***********************************
         *          PUBLIC
         ***********************************/
        #region PUBLIC

        /*********************************** 
         * LABEL FORMAT
         ***********************************/
        void SetEqt_LL( string _eqt1
                         , string _eqtSign
                         , string _eqt2
                         , string _eqtA
                         , string _equal = "=")
        {
            // Writes the five equation labels; ComputeConfig blanks all of them, the equals sign
            // included, and ComputeTest fills them as operand, plus, operand, unknown.
            m_Eqt1.text = _eqt1;
            m_Eqt2.text = _eqt2;
            m_EqtSign.text = _eqtSign;
            m_EqtA.text = _eqtA;
            m_EqtEqual.text = _equal;
        }
        /*********************************** 
         * CONFIG
         ***********************************/
        [SerializeField] bool m_DisplayEqt = true;
        /// <summary>
        /// Delay passed to the curtain close that follows the equation display in ComputeTest.
        /// </summary>
        [SerializeField] float m_TimeDsp = 1;
        /// <summary>
        /// Resets the round: hides the answer area, counter and deck, drops any queued actions,
        /// picks operands and display flags, blanks the labels and queues the ComputeTest series.
        /// </summary>
        public override void ComputeConfig(SingleBoxBlitzQuizConfig config)
        {
            base.ComputeConfig(config);
            m_RootVlbAnswer.SetActive(false);
            m_CrtCpt.gameObject.SetActive(false);
            m_Deck.gameObject.SetActive(false);


            actionManager.Clear();

            // Random value
            int val1 = config.Value1;
            int val2 = config.Value2;

            // Random operands replace Value1 and Value2 only when both bounds are non-negative;
            // the int Random.Range excludes its upper bound, so the defaults 6 and 10 give values
            // 6 to 9, while a negative bound keeps the fixed values.
            if (config.ValueMin >= 0 && config.ValueMax >= 0)
            {
                val1 = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
                val2 = UnityEngine.Random.Range(config.ValueMin, config.ValueMax);
            }

            m_ValL = val1;
            m_ValR = val2;

            m_DisplayBoxLeft = config.DspLeft;
            m_DisplayBoxRight = config.DspRight;
            m_DisplayEqt = config.DspEqt;
            
            // If either box is hidden, the equation is forced on, since its labels then carry that
            // operand; e.g. DspLeft false with DspEqt false still shows the equation.
            if (m_DisplayBoxLeft == false ||
                m_DisplayBoxRight == false)
            {
                m_DisplayEqt = true;
            }

            // All labels stay blank until the ComputeTest series reaches its equation step.
            SetEqt_LL("", "", "", "", "");
            actionManager.Add(ComputeTest());

            // Applied after queuing, replacing the limit of 10 set in StartInternal.
            m_Deck.LimitDeck(config.DeckLimit);
        }

        /// <summary>
        /// Copied from the config; false means that side's anchor is shrunk to zero in ComputeDices
        /// and grown back in AnimVerif.
        /// </summary>
        bool m_DisplayBoxLeft = false;
        bool m_DisplayBoxRight = false;

        /// <summary>
        /// Creates one box per operand under its renderer anchor at unit scale and local origin,
        /// and keeps them in m_BoxLeft and m_BoxRight for AnimVerif_LL.
        /// </summary>
        void ComputeDices(int _val1, int _val2)
        {
            m_BoxLeft = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            m_BoxLeft.SetValue(_val1);
            m_BoxLeft.transform.SetParent(m_RALeft.transform);
            m_BoxLeft.transform.localScale = Vector3.one;
            m_BoxLeft.transform.localPosition = Vector3.zero;

            m_BoxRight = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            m_BoxRight.SetValue(_val2);
            m_BoxRight.transform.SetParent(m_RARight.transform);
            m_BoxRight.transform.localScale = Vector3.one;
            m_BoxRight.transform.localPosition = Vector3.zero;


            // Anchors are computed before any is hidden; a hidden side is collapsed by scaling the
            // anchor itself, so the box inside keeps its value and scale.
            m_RALeft.Compute();
            m_RARight.Compute();

            if (m_DisplayBoxLeft == false)
            {
                m_RALeft.transform.localScale = Vector3.zero;
            }

            if (m_DisplayBoxRight == false)
            {
                m_RARight.transform.localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// Splits a value into a box of 5 and a box of the remainder placed 2.5 units higher under
        /// _root, after clearing its children; 8 gives 5 and 3, while 5 or less makes only the 5
        /// box and sets _vX to null.
        /// </summary>
        void ComputeDice_LL(int _val1
                            , GameObject _root
                            , ref ValuableBase _v5
                            , ref ValuableBase _vX)
        {
            _root.ClearAllChild();

            int val5 = 5;
            int valX = _val1 - 5;


            var v5 = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            v5.SetValue(val5);
            v5.transform.SetParent(_root.transform);
            v5.transform.localScale = Vector3.one;
            v5.transform.localPosition = Vector3.zero;
            _v5 = v5;

            if (valX > 0)
            {
                var vX = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
                vX.SetValue(valX);
                vX.transform.SetParent(_root.transform);
                vX.transform.localScale = Vector3.one;
                vX.transform.localPosition = new Vector3(0, 2.5f, 0);
                _vX = vX;
            }
            else
            {
                _vX = null;
            }
        }
        #endregion







        /***********************************
         *          PRIVATE
         ***********************************/
        #region PRIVATE

        /***********************************
        * ACTION
        ***********************************/
        ActionBase ComputeTest()
        {
            // Setup series: close the curtains at once, fill the equation and build the boxes,
            // open, hide the star bar, close again after m_TimeDsp, then reveal the deck and a
            // zeroed counter.
            var act = new ActionSerie();

            act.AddAction(m_CtnMgr.Close_LL(0, false));



            // EQT
            var actEqt = new ActionDelegate();
            // Runs when the series reaches it, reading m_ValL and m_ValR as ComputeConfig left
            // them; the old verification object is cleared before new boxes are made.
            actEqt.StartActionEvent += () =>
            {
                SetEqt_LL( m_ValL.ToString() 
                         , "+"
                         , m_ValR.ToString()
                         , EquationQuizUtility.UnknownVariableLiteral
                         , "=");

                m_RootVlbQuiz.ClearAllChild();

                ComputeDices(m_ValL, m_ValR);

                // Shows or hides the whole equation root according to m_DisplayEqt.
                m_RootEqt.SetActive(m_DisplayEqt);
            };
            act.AddAction(actEqt);
            
            act.AddAction(m_CtnMgr.Open_LL(true));

            act.AddAction(ActionStarBarSetVisible(false));
            
            // Time delay for displaying eqt
            act.AddAction(m_CtnMgr.Close_LL(m_TimeDsp));




            // Deck
            var actDeck = new ActionDelegate();
            // Deck, counter and answer area appear only at the end of setup, and the counter
            // restarts at 0 for each round.
            actDeck.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(true);
                m_CrtCpt.gameObject.SetActive(true);
                m_RootVlbAnswer.SetActive(true);
                m_CrtCpt.SetValue(0);
            };
            act.AddAction(actDeck);

            return act;
        }


        
        /// <summary>
        /// Replaces any previous verification object with a new one at scale zero; AnimVerif scales
        /// it up to 1 before the boxes are sent to it.
        /// </summary>
        void NewVlbQuiz()
        {
            m_RootVlbQuiz.ClearAllChild();

            m_VlbVerif = instantiator.InstantiatePrefabForComponent<ValuableQuiz>(m_VlbQuizPrefab);
            m_VlbVerif.transform.SetParent(m_RootVlbQuiz.transform);
            m_VlbVerif.transform.localPosition = Vector3.zero;
            m_VlbVerif.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Validate callback from the deck; each call queues a fresh CheckAnswer series behind
        /// whatever is already queued.
        /// </summary>
        public void Next()
        {
            actionManager.Add(CheckAnswer());
        }
        
        /// <summary>
        /// Cancel callback from the deck; sets the counter back to 0.
        /// </summary>
        public void ResetCompteur()
        {
            m_CrtCpt.SetValue(0);
        }

        /// <summary>
        /// Current verification object, set by NewVlbQuiz while the check series runs and read by
        /// AnimVerif.
        /// </summary>
        ValuableQuiz m_VlbVerif = null;

        /// <summary>
        /// Builds the check series; the answer test runs while the series is built, so the
        /// counter's value at validate time decides the branch; e.g. 6 and 9 with the counter at 15
        /// take the success path, at 14 the failure path.
        /// </summary>
        ActionBase CheckAnswer()
        {
            var act = new ActionSerie();

            var actHideDeck = new ActionDelegate();
            actHideDeck.StartActionEvent += () =>
            {
                m_Deck.gameObject.SetActive(false);
            };
            act.AddAction(actHideDeck);
            
            // Close box
            act.AddAction(m_CtnMgr.Open_LL(false));
            act.AddAction(ActionStarBarSetVisible(true));
            
            // Delay before verif
            act.AddAction(new ActionWait(1) );

            // The verification object is made inside the series, not while building it; the
            // following AnimVerif is therefore passed as a method rather than called, since it
            // reads m_VlbVerif.
            var actNewVlb = new ActionDelegate();
            actNewVlb.StartActionEvent += () =>
            {
                NewVlbQuiz();
            };
            act.AddAction(actNewVlb);

            // Animate verification AND VERIFICATION
            act.AddAction(new ActionInsertAction(AnimVerif));




            if (m_ValL + m_ValR == m_CrtCpt.CurrentValue)
            {
                // Show answer on equation
                act.AddAction(() => { m_EqtA.text = m_CrtCpt.CurrentValue.ToString(); });

                // Set next step to success
                var actNextStep = new ActionDelegate();
                // 1 is the step added on success; the failure path uses the current config's Back
                // instead.
                actNextStep.StartActionEvent += () => { m_NextStep = 1; };

                act.AddAction(new ActionWait(0.5f) );
                act.AddAction(actNextStep);

                // Feedback
                {
                    var actFeedback = new ActionDelegate();
                    actFeedback.StartActionEvent += () => { m_AnimEnd.Play(); };
                    // Returns true while the end feedback is still playing, which holds the series
                    // on this action until it finishes.
                    actFeedback.DoActionEvent += () => { return !m_AnimEnd.HasFinished(); };
                    act.AddAction(actFeedback);
                }
            }
            else // FAIL
            {
                var actFail = new ActionDelegate();
                actFail.StartActionEvent += () =>
                {
                    // Records the error and notifies, then sets the step to the current config's
                    // Back value for the redirection below.
                    TrackError();
                    ErrorNotifier.Notify();

                    // Next step is back
                    m_NextStep = progressionController.CurrentConfig.Back;
                };
                act.AddAction(actFail);
                
                // wait next
                act.AddAction(m_WaitNext.CreateActionWaitNext());
            }


            // REDIRECTION
            {
                // Shared by both paths: after one more second, adds m_NextStep to the progression;
                // the value is read when this action runs, after the branch's delegate has set it.
                var actWT = new ActionDelegate();
                actWT.StartActionEvent += () =>
                {
                    progressionController.AddStep(m_NextStep, true);
                };
                act.AddAction(new ActionWait(1));
                act.AddAction(actWT);
            }

            return act;
        }
        /// <summary>
        /// Step passed to AddStep at the end of CheckAnswer: 1 on success or the config's Back on
        /// failure.
        /// </summary>
        int m_NextStep = 0;

        ActionBase AnimVerif()
        {
            var act = new ActionSerie();

            // In tester mode an empty series is returned, so no box is revealed or moved into the
            // quiz object.
            if (mTeacherModeMgr.TesterMode == true)
            {
                return act;
            }
            


            // SHOW DICES IFN NEED
            {
                var actInt2 = new ActionInterpolate(Ease.Linear, 0, 1, 0.35f);
                actInt2.m_UpdateValue += () =>
                {
                    m_VlbVerif.transform.localScale = Vector3.one * actInt2.GetValue();
                };

                // Hidden boxes grow back together, bouncing from 0 to 1 over 0.5; with both boxes
                // shown this parallel block stays empty.
                var actlp = new ActionParallel();

                if (m_DisplayBoxLeft == false)
                {
                    var actIntLeft = new ActionInterpolate(Ease.BounceOut, 0, 1, 0.5f);
                    actIntLeft.m_UpdateValue += () =>
                    {
                        m_RALeft.transform.localScale = Vector3.one * actIntLeft.GetValue();
                    };
                    
                    actlp.AddAction(actIntLeft);
                }

                if (m_DisplayBoxRight == false)
                {
                    var actIntRight = new ActionInterpolate(Ease.BounceOut, 0, 1, 0.5f);
                    actIntRight.m_UpdateValue += () =>
                    {
                        m_RARight.transform.localScale = Vector3.one * actIntRight.GetValue();
                    };

                    actlp.AddAction(actIntRight);
                }

                // Order: reveal hidden boxes, pause, grow the quiz object over 0.35, pause, then
                // send the boxes.
                act.AddAction(actlp);
                act.AddAction(new ActionWait(1));
                act.AddAction(actInt2);
                act.AddAction(new ActionWait(1));
            }


            // ANIMATION
            {
                // Send dices 1 then 2
                if (m_ValL >= m_ValR)
                {
                    // The larger operand is sent first, the left one on a tie; e.g. 6 and 9 send
                    // the right box, then the left. Each send gets m_VlbVerif as it is when
                    // AnimVerif is built.
                    act.AddAction(new ActionInsertActionArg<ValuableQuiz, ValuableBase>(AnimVerif_LL, m_VlbVerif, m_BoxLeft));
                    act.AddAction(new ActionInsertActionArg<ValuableQuiz, ValuableBase>(AnimVerif_LL, m_VlbVerif, m_BoxRight));
                }
                else
                {
                    act.AddAction(new ActionInsertActionArg<ValuableQuiz, ValuableBase>(AnimVerif_LL, m_VlbVerif, m_BoxRight));
                    act.AddAction(new ActionInsertActionArg<ValuableQuiz, ValuableBase>(AnimVerif_LL, m_VlbVerif, m_BoxLeft));
                }
            }

            return act;
        }






        /// <summary>
        /// Boxes made by ComputeDices and sent to the quiz object by AnimVerif_LL.
        /// </summary>
        ValuableBase m_BoxLeft = null;
        ValuableBase m_BoxRight = null;
        /// <summary>
        /// Operands of the current round; -1 until ComputeConfig sets them.
        /// </summary>
        int m_ValL = -1;
        int m_ValR = -1;

        /// <summary>
        /// Moves one box from its current world position to 2 units above the quiz object's
        /// PipeBox, detaches it and hands it to SetAnswer, then waits while the PipeBox reports
        /// IsFilling.
        /// </summary>
        private ActionBase AnimVerif_LL(ValuableQuiz _vQuiz, ValuableBase _vlb)
        {
            var act = new ActionSerie();

            var PB = _vQuiz.gameObject.GetComponentRecu<PipeBox>();

            Vector3 initPos = _vlb.transform.position;
            Vector3 endPos = PB.transform.position;
            endPos.y += 2;

            {
                var actIntp = new ActionInterpolateVec3(Ease.QuartOut, initPos, endPos, 0.35f);
                actIntp.m_UpdateValue += () => {
                    _vlb.transform.position = actIntp.GetValue();
                };

                var actAnimDelegate = new ActionDelegate();
                actAnimDelegate.StartActionEvent += () =>
                {
                    // SetParent(null) keeps the world position the move has just set.
                    _vlb.transform.SetParent(null);
                    _vQuiz.SetAnswer(_vlb);
                };

                var actRemplissageFinish = new ActionDelegate();
                // Holds the series on this action while PB.IsFilling is true, so the next box is
                // sent only once the filling ends.
                actRemplissageFinish.DoActionEvent += () =>
                {
                    return PB.IsFilling;
                };

                act.AddAction(actIntp);
                act.AddAction(actAnimDelegate);
                act.AddAction(actRemplissageFinish);
            }

            return act;
        }
        #endregion
    }
}

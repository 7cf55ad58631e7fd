/*
 * Runs a finger-counting quiz with two hands. Next_LL draws a target total between the config's
 * bounds, avoiding the previous target when the range allows, and splits it between the left and
 * right hands. It then lays out a card deck holding the answer plus up to four other values.
 * Touching a card calls Compare, which clears the deck and goes to RightAnswer or WrongAnswer. A
 * wrong answer tracks the error, speaks the two hand values as a sum, zooms both hands, waits a
 * second and applies the config's Back step.
 */
using TalreLin.School.Core;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.Tools.Hand;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.CountFingers_Quiz
{
    public class HandGameQuizConfig: ActivityQuizConfig 
    {
        public int ValueMin {get;set;}
        public int ValueMax {get;set;}
    }

    public class HandGame : ActivityQuizController<HandGameQuizConfig>
    {
        public Hand2 m_HandLeft;
        public Hand2 m_HandRight;

        public float m_SpeedMeche = 1f;
        /// <summary>
        /// The target of the current round; Next_LL also uses it to avoid repeating the same target
        /// in the next round.
        /// </summary>
        private int m_LastValue;
        public CardDeck m_CdDk;

        [SerializeField]
        private BoxCollider m_BxCol;

        [SerializeField] private RendererAnchor m_RAL;
        [SerializeField] private RendererAnchor m_RAR;

        public override void ComputeConfig(HandGameQuizConfig config)
        {
            base.ComputeConfig(config);
            // Resetting the scale undoes any zoom left by a previous wrong answer before the
            // anchors are recomputed.
            m_HandLeft.transform.localScale = Vector3.one;
            m_HandRight.transform.localScale = Vector3.one;

            m_RAL.Compute();
            m_RAR.Compute();
            Next_LL(config.ValueMin, config.ValueMax);
        }


        private void ComputeHand(int _value)
        {
            // v1 is a random share of the total, clamped to at least half (rounded down) and at
            // most 5, and v2 takes the rest. A total of 7 with a random 0.3 gives round(2.1) = 2,
            // which is clamped to 3, so the hands show 3 and 4. The coin flip below decides which
            // hand gets which.
            int v1 = Mathf.Clamp(Mathf.RoundToInt(_value * Random.Range(0f, 1f)), Mathf.FloorToInt(_value * 0.5f), 5),
                v2 = _value - v1;
            float rdm = Random.Range(0f, 1f);
            int valL = rdm < 0.5f ? v1 : v2,
                valR = rdm < 0.5f ? v2 : v1;

            #region synchro
            // Pending actions are cleared first so that an earlier sequence cannot run over this
            // one: both hands close, then each opens to its count.
            actionManager.Clear();
            {
                ActionSerie ActSer = new ActionSerie();
                {
                    ActSer.AddAction(new ActionInsertActionArg<float, bool>(m_HandRight.ActClose_LL, 0.025f, false));
                    ActSer.AddAction(new ActionInsertActionArg<float, bool>(m_HandLeft.ActClose_LL, 0.025f, true));
                    ActSer.AddAction(new ActionInsertActionArg<int, float, bool>(m_HandLeft.SetValue, valL, 0.025f, false));
                    ActSer.AddAction(new ActionInsertActionArg<int, float, bool>(m_HandRight.SetValue, valR, 0.025f, true));
                }
                actionManager.Add(ActSer);
            }
            #endregion
        }

        public void Compare(Touchable _tch)
        {
            CardVlb cVlb = _tch.GetRoot().GetComponentRecu<CardVlb>();
            m_CdDk.Clear();
            // The touched card's value is found through the touched object's root and compared
            // with this round's target.
            if (cVlb.Value == m_LastValue)
            {
                SoundMgr.PlaySoundOnCam("Sounds/victory", 0.5f);
                RightAnswer();
            }
            else
                WrongAnswer();
        }

        protected override void WrongAnswer()
        {
            TrackError();
            m_CdDk.Clear();
            ErrorNotifier.Notify();
            // The step comes from the current config's Back and is applied only after the solution
            // has been shown and a one-second wait.
            m_NextStep = progressionController.CurrentConfig.Back;

            ActionSerie Sol_Lrs = new ActionSerie();
            Sol_Lrs.AddAction(ActShowSolution());
            Sol_Lrs.AddAction(new ActionWait(1f));
            Sol_Lrs.AddAction(() => { progressionController.AddStep(m_NextStep, true); });
            actionManager.Add(Sol_Lrs);
        }

        private ActionBase ActShowSolution()
        {
            // Intialize
            ActionSerie ActSerMain = new ActionSerie();
            {
                // Calc Lrs
                List<string> LRslt = new List<string>();
                {
                    // The list is built when the action is created, so it holds the hand values at
                    // the moment of the wrong answer.
                    LRslt.Add(m_HandLeft.Value.ToString());
                    LRslt.Add("PLUS");
                    LRslt.Add(m_HandRight.Value.ToString());
                }
                ActSerMain.AddAction(() => { NbrSoundMgr.PlayNumberSentence(LRslt, NbrSoundMgr.Option.BASE); });

                ActSerMain.AddAction(ActZoomHand(true));
            }
            return ActSerMain;
        }

        private ActionBase ActZoomHand(bool _Both)
        {
            ActionSerie ActSerMain = new ActionSerie();
            // Each interpolation scales from 1 to 1.5 over 0.3 s and recomputes its hand's anchor
            // on every update. Because they are added to a series, the right hand zooms after the
            // left.
            ActionInterpolateVec3 ActIntL = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, Vector3.one, Vector3.one * 1.5f, 0.3f);
            ActIntL.m_UpdateValue += () => { m_HandLeft.transform.localScale = ActIntL.GetValue(); m_RAL.Compute(); };
            ActionInterpolateVec3 ActIntR = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, Vector3.one, Vector3.one * 1.5f, 0.3f);
            ActIntR.m_UpdateValue += () => { m_HandRight.transform.localScale = ActIntR.GetValue(); m_RAR.Compute(); };

            ActSerMain.AddAction(ActIntL);
            if (_Both)
                ActSerMain.AddAction(ActIntR);
            return ActSerMain;
        }

        private void Next_LL(int _valueMin, int _valueMax)
        {
            List<int> LNbr = new List<int>();

            // Init random
            int nbr = Random.Range(2, 5),
                min = _valueMin,
                max = _valueMax;

            // Hand
            int val = Mathf.Clamp(Random.Range(min, max + 1), 0, 10);
            // The draw repeats until it differs from the last target, except when min equals max,
            // where a repeat cannot be avoided.
            while (val == m_LastValue && min != max)
                val = Mathf.Clamp(Random.Range(min, max + 1), 0, 10);
            m_LastValue = val;

            LNbr = CreateList(val, nbr, min, max);
            ComputeHand(val);

            // Next Input
            m_CdDk.m_Root.transform.localScale = Vector3.one;
            m_CdDk.Compute(LNbr);
            m_CdDk.AddTouchMethod<Touchable>(Compare);
            // The deck root is reset to scale 1 before it is handed to a Packer with m_BxCol.
            new Packer(m_BxCol).Pack_LL(new GameObject[] { m_CdDk.m_Root });

        }
        private List<int> CreateList(int _answer, int _nbr, int _min, int _max)
        {
            List<int> LNbr = new List<int>();
            List<int> LIntRdm = new List<int>();
            LIntRdm.Add(_answer);
            // The candidates are the generated range with the answer removed, so an extra card
            // never duplicates the answer.
            List<int> LIntSrc = AppUtils.CreateIntList(_min, _max, 1);
            LIntSrc.Remove(_answer);

            // sup caps the count at the candidates left, so a narrow range yields fewer cards.
            int sup = Mathf.Min(_nbr, LIntSrc.Count);

            for (int i = 0; i < sup; ++i)
            {
                int valLcl = AppUtils.GetElt(LIntSrc);
                LIntRdm.Add(valLcl);
            }
            // Each GetElt call takes an element out of the list it is given, which is what ends
            // this loop; the answer ends up somewhere in the returned order.
            while (LIntRdm.Count > 0)
                LNbr.Add(AppUtils.GetElt(LIntRdm));
            return LNbr;
        }
    }
}

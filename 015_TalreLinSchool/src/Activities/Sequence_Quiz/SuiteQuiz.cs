/*
 * Runs a quiz in which the learner fills the blank cells of a number sequence shown in hexagons.
 * ComputeConfig builds the question (numbers, with "x" for blanks) and the expected answer, either
 * from the config strings or at random; in sort mode (Tri), TriDspMgr also shows the values to be
 * placed. Picking a cell seeds the numeric input with that cell's value and waits for a number.
 * Validate writes the number and moves to the next empty cell, or, when none is left, TestRslt
 * compares the cells with the answer in order. Success plays animations and advances progression;
 * failure records an error and flashes the wrong cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class SuiteQuiz : ActivityQuizController<SequenceQuizConfig>
    {
        [Inject]
        private NumericalInputMultiplexer inputMultiplexer = null;
        [SerializeField]
        private HexaSuite hexaSuite = null;
        [SerializeField]
        private Core.Menus.SuccessfulFeedback.FeedbackPlayer m_AnimEnd = null;
        [SerializeField]
        private TriDspMgr m_TriDspMgr = null;
        private bool m_Tri = false;
        private INumericalInput<uint> currentInput;

        protected override void StartInternal()
        {
            // ComputeConfig sets MaxValue on this input, so StartInternal must run before it.
            currentInput = inputMultiplexer.GetInput<uint>(); // auto create input
            hexaSuite.m_OnHexaSelected += OnHexaSelected;
            base.StartInternal();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            hexaSuite.m_OnHexaSelected -= OnHexaSelected;
        }

        /// <summary>
        /// An empty cell holds a negative value, and the input then starts at 0. Otherwise the
        /// input starts at the cell's number.
        /// </summary>
        private void OnHexaSelected(Hexa _h)
        {
            (currentInput as NumericalInputBase<uint>).SetValue(_h.Value > 0 ? (uint)_h.Value : 0);
            RequestInput();
        }

        private void Unselect()
        {
            inputMultiplexer.Hide(currentInput);
        }

        /// <summary>
        /// This is async void, so nothing awaits it. An interrupted request returns without
        /// touching the cell.
        /// </summary>
        private async void RequestInput()
        {
            (var interrupted, var val) = await inputMultiplexer.RequestInput<uint>(currentInput);
            if (interrupted)
            {
                return;
            }
            Validate((int)val);
        }

        private void Validate(int value)
        {
            // Valition du quiz
            hexaSuite.CurrentHexa.SetValue(value);

            // Refreshed right after the write, so the token for the entered value dims at once.
            m_TriDspMgr.Refresh(hexaSuite.GetResult());

            Unselect();

            var H_List = hexaSuite.Hexas;

            // Values below zero mark empty cells. The first one is selected next, and the board is
            // only checked once no empty cell is left.
            if (H_List.Any(h => h.Value < 0))
            {
                var emptyHexa = H_List.FirstOrDefault(h => h.Value < 0);
                hexaSuite.SelectHexa(emptyHexa);
            }
            else
            {
                TestRslt();
            }
        }

        public void ResetSequence()
        {
            // Ignored while any animation is queued, so a reset cannot overlap the appear, success
            // or error animations.
            if (actionManager.GetNbAction() == 0)
            {
                Unselect();
                // Rebuilding from the stored questionList puts the cells back to their first
                // state, blanks included.
                hexaSuite.Compute(questionList, m_CurrenRep, m_Tri);
                m_TriDspMgr.Refresh(hexaSuite.GetResult());

                actionManager.Add(AnimReset());
                SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.4f, false);
            }
        }

        //ACTiVITY OVERRIDE --
        public override void ComputeConfig(SequenceQuizConfig config)
        {
            base.ComputeConfig(config);
            var maxValue = "";
            for (var index = 0; index < config.MaxDigit; index++)
            {
                maxValue += "9";
            }
            // MaxDigit 2 gives "99", so the limit is 99. MaxDigit 0 gives an empty string, and 10
            // or more exceeds uint; both make uint.Parse throw.
            currentInput.MaxValue = uint.Parse(maxValue);

            questionList = AppUtils.SplitText(config.Sequence, separators);
            answerList = AppUtils.Split(config.Answer, int.Parse, separators);

            // -1 is the unset marker. All four values must be set for random generation; otherwise
            // the Sequence and Answer strings are used as given.
            if (config.CountMax != -1 && config.CountMin != -1 && config.RangeMin != -1 && config.RangeMax != -1)//Random generation
            {
                // Unity's int Random.Range excludes its max, so CountMin 4 and CountMax 8 give 4
                // to 7. The start is drawn below RangeMax - count, so min + count stays under
                // RangeMax.
                int count = UnityEngine.Random.Range(config.CountMin, config.CountMax);//Longueur de sequence
                int min = UnityEngine.Random.Range(config.RangeMin, config.RangeMax - count);//Premier nombre
                answerList = AppUtils.CreateIntList(min, min + count);
                // Hides 40 to 80 percent of the run, rounded up. A count of 5 with factor 0.5
                // gives ceil(2.5) = 3 blanks.
                int countToHide = UnityEngine.Mathf.CeilToInt(count * UnityEngine.Random.Range(0.4f, 0.8f));

                List<int> visibleList = new List<int>();
                visibleList.AddRange(answerList);
                for (int i = 0; i < countToHide; i++)
                {
                    AppUtils.GetElt(visibleList, true);
                }

                questionList.Clear();
                for (int i = 0; i < answerList.Count; i++)
                {
                    // Numbers removed from visibleList become blanks ("x"); those still in it stay
                    // visible.
                    if (!visibleList.Contains(answerList[i]))
                        questionList.Add("x");
                    else
                        questionList.Add(answerList[i].ToString());
                }
            }

            m_CurrenRep = config.Rep;
            m_Tri = config.Tri; ;
            hexaSuite.Compute(questionList, config.Rep, m_Tri);
            m_TriDspMgr.Clear();
            // Sort mode. When the answer holds exactly four numbers and its text equals the
            // sequence text, the four are read as a draw range and a count range for
            // GenerateSequence_LL. The drawn values, sorted ascending, become the answer, and
            // every cell starts blank.
            if (config.Tri)
            {
                //Génération éventuelle random
                if (answerList.Count == 4 && config.Answer == config.Sequence)//Generation aleatoire uniquement pour reponse non fixée
                {//Generation question aleatoire
                    answerList = GenerateSequence_LL(answerList[0], answerList[1], answerList[2], answerList[3]);
                    answerList.Sort();
                    questionList.Clear();
                    for (int i = 0; i < answerList.Count; i++)
                    {
                        questionList.Add("x");
                    }
                }

                // Computed again because the blanks may have been regenerated above. The tokens
                // then show each answer value and dim once that value is on the board.
                hexaSuite.Compute(questionList, config.Rep, m_Tri);
                m_TriDspMgr.CreateList(answerList);
                m_TriDspMgr.Refresh(hexaSuite.GetResult());
            }


            // Clearing first drops animations left from a previous question before the appear
            // animation is queued.
            actionManager.Clear();
            actionManager.Add(SequenceAppears());
        }

        /// <summary>
        /// Draws Random.Range(_nbrMin, _nbrMax) values from a pool made from the range; for
        /// example, 4 and 7 give 4, 5 or 6 values. The pool-count guard stops early when the pool
        /// runs out, so fewer values can come back.
        /// </summary>
        private List<int> GenerateSequence_LL(int _rangeMin, int _rangeMax, int _nbrMin, int _nbrMax)
        {
            List<int> lRes = new List<int>();
            int nbr = UnityEngine.Random.Range(_nbrMin, _nbrMax); //Nombre de divisions a cacher

            List<int> lVal = AppUtils.CreateIntList(_rangeMin, _rangeMax);
            for (int i = 0; i < nbr && lVal.Count > 0; i++)
            {
                lRes.Add(AppUtils.GetElt(lVal, true));
            }

            return lRes;
        }

        private ActionBase SequenceAppears()
        {
            ActionSerie Ac_S = new ActionSerie();

            var H_List = hexaSuite.Hexas;
            for (int i = 0; i < H_List.Count; i++)
            {//Hide all
                // Cells start at zero scale, so each stays hidden until its own delay ends.
                H_List[i].transform.localScale = Vector3.zero;
            }

            var Ac_P = new ActionParallel();

            for (int i = 0; i < H_List.Count; i++)
            {
                // H and ActInt are declared inside the loop, so each delegate captures its own
                // cell and interpolator.
                var H = H_List[i];

                var Ac_Si = new ActionSerie();
                var ActInt = new ActionInterpolate(Ease.BackOut, 0, 1.0f, 0.75f);
                ActInt.m_UpdateValue += delegate { H.transform.localScale = Vector3.one * ActInt.GetValue(); };

                // Starts are 0.25 s apart and each grow lasts 0.75 s. With 6 cells, the last one
                // finishes at 5*0.25+0.75 = 2 s.
                Ac_Si.AddAction(new ActionWait(i * 0.25f));
                Ac_Si.AddAction(ActInt);
                Ac_P.AddAction(Ac_Si);
            }
            Ac_S.AddAction(Ac_P);
            return Ac_S;
        }

        private ActionBase AnimReset()
        {
            ActionSerie Ac_S = new ActionSerie();

            var H_List = hexaSuite.Hexas;
            var lHV = hexaSuite.GetResult();
            var Ac_P = new ActionParallel();
            for (int i = 0; i < H_List.Count; i++)
            {
                // Compares by index, so GetResult and answerList need at least as many entries as
                // there are cells. Only mismatched cells animate.
                if (lHV[i] != answerList[i])
                {
                    var H = H_List[i];

                    var Ac_Si = new ActionSerie();
                    // Color.Lerp follows the scale: at 1 the cell is white, and at 0.6 it is 60%
                    // of the way from red to white. The second step takes it back to scale 1 and
                    // white.
                    var ActInt = new ActionInterpolate(Ease.BackOut, 1f, 0.6f, 0.5f);
                    ActInt.m_UpdateValue += delegate
                    {
                        H.transform.localScale = Vector3.one * ActInt.GetValue();
                        H.SetColor(Color.Lerp(Color.red, Color.white, ActInt.GetValue()));
                    };

                    var ActInt2 = new ActionInterpolate(Ease.Linear, 0.6f, 1f, 0.2f);
                    ActInt2.m_UpdateValue += delegate { H.transform.localScale = Vector3.one * ActInt2.GetValue(); H.SetColor(Color.Lerp(Color.red, Color.white, ActInt2.GetValue())); };

                    Ac_Si.AddAction(ActInt);
                    Ac_Si.AddAction(ActInt2);

                    Ac_P.AddAction(Ac_Si);
                }
            }
            Ac_S.AddAction(Ac_P);
            return Ac_S;
        }

        private ActionBase AnimSuccess()
        {
            ActionSerie Ac_S = new ActionSerie();

            var H_List = hexaSuite.Hexas;
            var Ac_P = new ActionParallel();
            for (int i = 0; i < H_List.Count; i++)
            {
                var H = H_List[i];

                var Ac_Si = new ActionSerie();

                // z moves by -1 before the pop and by +1 after it, so each cell ends where it
                // started.
                var Ac_D = new ActionDelegate();
                Ac_D.StartActionEvent += delegate
                {
                    Vector3 pos = H.transform.localPosition;
                    pos.z += -1;
                    H.transform.localPosition = pos;
                };

                var ActInt = new ActionInterpolate(Ease.ElasticOut, 1, 1.2f, 0.35f);
                ActInt.m_UpdateValue += delegate { H.transform.localScale = Vector3.one * ActInt.GetValue(); };

                var Ac_D2 = new ActionDelegate();
                Ac_D2.StartActionEvent += delegate {
                    H.SetColor(Color.green);
                    // The sound index is 1, 2 or 3, since the int max is excluded.
                    SoundMgr.PlaySoundOnCam("Sounds/blok" + UnityEngine.Random.Range(1, 4), 0.4f, false);
                };

                var ActInt2 = new ActionInterpolate(Ease.Linear, 1.2f, 1f, 0.15f);
                ActInt2.m_UpdateValue += delegate { H.transform.localScale = Vector3.one * ActInt2.GetValue(); };

                var Ac_D3 = new ActionDelegate();
                Ac_D3.StartActionEvent += delegate
                {
                    Vector3 pos = H.transform.localPosition;
                    pos.z += +1;
                    H.transform.localPosition = pos;
                };

                // Starts are 0.35 s apart, and each cell turns green between its grow and its
                // shrink.
                Ac_Si.AddAction(new ActionWait(i * 0.35f));
                Ac_Si.AddAction(Ac_D);
                Ac_Si.AddAction(ActInt);
                Ac_Si.AddAction(Ac_D2);
                Ac_Si.AddAction(ActInt2);
                Ac_Si.AddAction(Ac_D3);
                Ac_P.AddAction(Ac_Si);
            }
            Ac_S.AddAction(Ac_P);
            return Ac_S;
        }

        public void TestRslt()
        {
            Unselect();
            // Clearing cancels any running animation before the result animation is queued.
            actionManager.Clear();
            ActionSerie Ac_S = new ActionSerie();
            if (TestRslt_LL(hexaSuite.GetResult()))
            {
                for (int i = 0; i < hexaSuite.Hexas.Count; i++)
                {
                    // Cells are set to white first, so AnimSuccess can turn each one green in
                    // turn.
                    hexaSuite.Hexas[i].SetColor(Color.white);
                }
                //anime cadre
                Ac_S.AddAction(AnimSuccess());
                var Ac_D = new ActionDelegate();

                Ac_D.StartActionEvent += delegate
                {
                    m_AnimEnd.Play();
                };

                // This step is tied to the end feedback's HasFinished, and it comes before the
                // one-second wait and the progression step.
                Ac_D.DoActionEvent += () => !m_AnimEnd.HasFinished();
                Ac_S.AddAction(Ac_D);

                Ac_S.AddAction(new ActionWait(1f));

                var Ac_D2 = new ActionDelegate();
                Ac_D2.StartActionEvent += delegate
                {
                    progressionController.AddStep(1);
                };

                Ac_S.AddAction(Ac_D2);

            }
            else
            {
                //tracking and add in datas
                TrackError();
                errorNotifier.DisplayError();
                Ac_S.AddAction(AnimReset());
            }
            actionManager.Add(Ac_S);
        }

        /// <summary>
        /// Order matters: [3,4,5] against the answer [3,5,4] fails, and so does any difference in
        /// length.
        /// </summary>
        private bool TestRslt_LL(List<int> _lVal)
        {
            bool lBR = true;

            var l = _lVal;
            if (l.Count != answerList.Count)
                lBR = false;

            if (lBR)
            {
                for (int i = 0; i < l.Count; i++)
                {
                    if (l[i] != answerList[i])
                    {
                        lBR = false;
                        break;
                    }
                }
            }
            return lBR;
        }

        /// <summary>
        /// Kept after ComputeConfig so ResetSequence can rebuild the board; "x" marks a blank.
        /// </summary>
        List<string> questionList = new List<string>();
        List<int> answerList = new List<int>();
        string m_CurrenRep = "";
    }
}

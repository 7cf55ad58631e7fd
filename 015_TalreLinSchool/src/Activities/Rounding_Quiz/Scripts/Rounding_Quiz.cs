/*
 * Runs a rounding quiz. The player fills blanks in an equation built from the expression, rounding
 * each value to the configured power of ten. ComputeConfig rebuilds the view, maps each blank
 * (filler) to its source value, chooses a verification rule and starts input. The numeric keypad
 * feeds the selected filler. Each submission is checked against that filler's value, and
 * SetCurrentFiller moves on to the next unsolved blank. When every filler is marked correct, the
 * end animation plays, and its End event gives the right answer.
 */
using TALRETRA.Math.Equation;
using DG.Tweening;
using TalreLin.AccountServices.Localization;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using Humanizer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{
    public class Rounding_Quiz : ActivityQuizController<RoundingQuizConfig>
    {
        #region zenject
        [Inject]
        LocaleManager localeManager;
        [Inject]
        NumericalInputMultiplexer inputMultiplexer;
        #endregion
        #region inspector this.Fields
        [SerializeField]
        private EquationViewBuilder equationViewBuilder;
        [SerializeField]
        private EquationViewTemplate equationViewTemplateA;
        [SerializeField]
        private EquationViewTemplate equationViewTemplateB;
        [SerializeField]
        private EquationViewTemplate equationViewTemplateC;

        [SerializeField]
        private FeedbackPlayer endAnim;
        [SerializeField]
        private Text instructionText;
        #endregion

        public NumberViewFiller currentFiller;

        private EquationViewTemplate currentViewTemplate;
        /// <summary>
        /// Each filler mapped to the source value it must be rounded from; the keys are the blanks
        /// on screen.
        /// </summary>
        private Dictionary<NumberViewFiller, float> fillers = new Dictionary<NumberViewFiller, float>();
        /// <summary>
        /// Whether each filler has been answered correctly; the equation is complete when every
        /// entry is true.
        /// </summary>
        private Dictionary<NumberViewFiller, bool> fillersState = new Dictionary<NumberViewFiller, bool>();

        private Func<float, float, bool> currentVerifyFunc;

        private INumericalInput<uint> currentInput;

        /// <summary>
        /// RoundTo copied as a float so the rounding helpers and tolerance maths can use it
        /// directly.
        /// </summary>
        private float currentRoundTo = 1;

        #region unity lifecycle
        protected override void StartInternal()
        {
            base.StartInternal();

            // Once the end animation finishes, the answer is recorded as right.
            endAnim.End += RightAnswer;
        }
        #endregion
        public override void ComputeConfig(RoundingQuizConfig config)
        {
            base.ComputeConfig(config);

            // Clears the previous question's selection and maps before building new ones, so no
            // old filler carries over.
            currentFiller = null;
            equationViewBuilder.Clear();
            fillers.Clear();
            fillersState.Clear();

            currentRoundTo = config.RoundTo;

            currentViewTemplate = GetViewTemplate(config);

            string decimalPlace;
            // Finnish needs the place-value name in the illative case; other locales use the
            // default form.
            if (localeManager.CurrentLocaleUI.CultureInfo.Equals(CultureInfo.GetCultureInfo("fi-FI")))
            {
                // The place value comes from the power of ten: RoundTo 100 gives Log10 = 2,
                // RoundTo 10 gives 1.
                decimalPlace = 1.GetPlaceValueNameFromPower(Mathf.RoundToInt(Mathf.Log10(config.RoundTo)), GrammaticalCase.Illative);
            }
            else
            {

                decimalPlace = 1.GetPlaceValueNameFromPower(Mathf.RoundToInt(Mathf.Log10(config.RoundTo)));
            }
            instructionText.text = LegacyLocalizationManager.Get("Gym.Activity.Rounding.RoundTo", decimalPlace);
            fillers = equationViewBuilder.ComputeEquationView(GetEquation(config), currentViewTemplate);


            // Every new filler starts unsolved and selects itself as the current blank when
            // clicked.
            foreach (var item in fillers.Keys)
            {
                fillersState[item] = false;
                item.onSelected += SetCurrentFiller;
            }
            currentVerifyFunc = GetVerificationMtehod(config);

            StartCoroutine(InitCoroutine());


        }
        IEnumerator InitCoroutine()
        {
            currentInput = inputMultiplexer.GetInput<uint>();

            // Waits briefly before selecting the first blank and opening the keypad.
            yield return new WaitForSeconds(0.1f);

            if (fillers.Count > 0)
            {
                SetCurrentFiller(fillers.ElementAt(0).Key);
            }


            OpenInputAndRequest();
        }
        EquationViewTemplate GetViewTemplate(RoundingQuizConfig _conf)
        {
            EquationViewTemplate viewTemplate = null;
            // A single operand uses template A; several operands use B when IntermediateOperation
            // is set, and C otherwise.
            if (_conf.Expression.Split(new char[] { '+', '-', '*', '/' }, StringSplitOptions.RemoveEmptyEntries).Length == 1)
            {
                viewTemplate = equationViewTemplateA;
            }
            else if (_conf.IntermediateOperation)
            {
                viewTemplate = equationViewTemplateB;
            }
            else
            {
                viewTemplate = equationViewTemplateC;
            }
            return viewTemplate;
        }
        Func<float, float, bool> GetVerificationMtehod(RoundingQuizConfig _conf)
        {
            Func<float, float, bool> verify = null;
            var numbers = _conf.Expression.Split(new char[] { '+', '-', '*', '/' }, StringSplitOptions.RemoveEmptyEntries);
            // A single number that is already a multiple of RoundTo (40 with RoundTo 10) uses the
            // tolerance rule; any other single number, and every multi-operand expression, needs
            // an exact rounded match.
            if (numbers.Length == 1)
            {
                // If parsing fails, numValue is 0, and 0 % RoundTo is 0, so the tolerance rule is
                // chosen.
                float.TryParse(numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float numValue);
                if (numValue % currentRoundTo == 0)
                {
                    verify = VerifyRoundAroundClosestPower;
                }
                else
                {
                    verify = VerifyRoundToClosestPower;
                }
            }
            else
            {
                verify = VerifyRoundToClosestPower;
            }

            return verify;
        }
        string GetEquation(RoundingQuizConfig _conf)
        {

            // Adds "=x" so the solver has an unknown to solve for; RoundValues is registered next
            // to the grouping simplifiers, so numeric terms passed to it are rounded.
            MthEquation mth = MthEquation.Parse(_conf.Expression + "=x");
            List<MthEquation.SimplifyDel> dels = new List<MthEquation.SimplifyDel>();

            dels.Add(MthEquationSimplifier.SimplifyEmptyGroup);
            dels.Add(MthEquationSimplifier.SimplifyGroupInGroup);
            dels.Add(RoundValues);

            MthEquationSimplifier.SimplifyTerm(mth.LeftMember, dels);
            MthEquationSimplifier.SimplifyTerm(mth.RightMember, dels);

            var eq = new MthEquationSolver(mth, "x").Solve();

            MthEquationSimplifier.SimplifyTerm(eq, dels);
            // Reads the solved value with the invariant culture; if parsing fails the value is 0.
            // The result looks like "23+48=70".
            float.TryParse(eq.Print(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
            return $"{_conf.Expression}={value}";
        }

        /// <summary>
        /// Simplifier step: every numeric term directly in this group's LTerm list is replaced in
        /// place by its rounded value.
        /// </summary>
        bool RoundValues(MthTermeGpBase _gpBase)
        {
            for (int i = 0; i < _gpBase.LTerm.Count; i++)
            {
                if (_gpBase.LTerm[i] is MthTermeNum)
                {
                    var num = _gpBase.LTerm[i] as MthTermeNum;
                    var numValue = num.NumValue;
                    var roundedValue = RoundValue(numValue);
                    num.SetValue(roundedValue);


                }
            }
            return false;
        }
        float RoundValue(float _value)
        {
            // Uses decimal so the division and multiplication stay in base ten.
            return (float)RoundValue((decimal)_value, (decimal)currentRoundTo);
        }
        decimal RoundValue(decimal _value, decimal _round)
        {
            // Rounds halves away from zero: 45 with 10 gives 4.5 → 5 → 50, and -45 gives -50.
            return Math.Round(_value / _round, MidpointRounding.AwayFromZero) * _round;

        }

        void SetCurrentFillerValue(uint _value)
        {
            // Keypad input with no selected blank is ignored.
            if (currentFiller != null)
            {
                currentFiller.SetValue(_value);
            }
        }
        bool ValidateFiller()
        {
            // No selection or an empty blank returns false and leaves fillersState unchanged.
            if (currentFiller == null)
            {
                return false;
            }
            bool correct = false;


            if (currentFiller.IsFilled)
            {
                correct = currentVerifyFunc(currentFiller.NumberView.Value, fillers[currentFiller]);
                if (correct)
                {
                    // A correct answer hides the keypad, turns the blank green and plays a sound;
                    // InputValidate then moves on to the next blank.
                    inputMultiplexer.Hide(currentInput);
                    currentFiller.SetColor(Color.green);
                    SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.4f);
                }
                else
                {
                    WrongAnswer();
                }

                fillersState[currentFiller] = correct;
            }
            return correct;
        }
        protected override void WrongAnswer()
        {
            base.WrongAnswer();
            // Marks the current blank red, shows the error and reopens the keypad for the same
            // blank; it needs a current filler.
            currentFiller.SetColor(Color.red);
            errorNotifier.DisplayError();
            OpenInputAndRequest();
        }
        bool VerifyRoundToClosestPower(float _currentValue, float _sourceValue)
        {
            // Exact rule: the typed value must equal the source value rounded to RoundTo.
            return RoundValue(_sourceValue) == _currentValue;
        }
        bool VerifyRoundAroundClosestPower(float _currentValue, float _sourceValue)
        {
            // Tolerance rule: with a rounded value of 40 and RoundTo 10, any entry from 35 up to
            // but not including 45 is accepted.
            var valueRound = RoundValue(_sourceValue);

            return _currentValue >= valueRound - (currentRoundTo * 0.5f) && _currentValue < valueRound + (currentRoundTo * 0.5f);
        }
        bool AreAllFillersCorrect()
        {
            // All on an empty set is true, so a question without fillers counts as complete
            // straight away.
            return fillersState.Keys.All((_filler) => fillersState[_filler]);
        }

        private async void OpenInputAndRequest()
        {
            if (currentFiller == null)
            {
                return;
            }

            // The rounded expected value, cast to uint, is passed to the keypad request.
            var value = (uint)RoundValue(fillers[currentFiller]);

            // Waits for the keypad to return; a cancelled request stops here and does not
            // validate.
            var (cancel, val) = await inputMultiplexer.RequestInput(value);
            if (cancel)
            {
                return;
            }

            InputValidate();
        }
        void InputValidate()
        {
            if (!ValidateFiller())
            {
                // The handler is removed while Select runs, so selecting again does not re-enter
                // SetCurrentFiller.
                currentFiller.onSelected -= SetCurrentFiller;
                currentFiller.Select();
                currentFiller.onSelected += SetCurrentFiller;
                // A wrong blank was asked again in WrongAnswer; an empty one is asked again here.
                if (!currentFiller.IsFilled)
                {
                    OpenInputAndRequest();
                }
                return;
            }

            // Passing the current filler itself makes SetCurrentFiller move to the first unsolved
            // blank.
            SetCurrentFiller(currentFiller);
            // The keypad was hidden on the right answer: it is asked again for the next blank.
            OpenInputAndRequest();
        }
        void SetCurrentFiller(NumberViewFiller _filler)
        {
            var next = _filler;
            if (currentFiller != null)
            {
                currentFiller.Select(false);
                // Selecting the current blank again jumps to the first unsolved filler, in the
                // dictionary's order; if every filler is solved, the same one stays selected.
                if (next == currentFiller)
                {
                    foreach (var item in fillersState.Keys.Where(filler => !fillersState[filler]))
                    {
                        next = item;
                        break;
                    }
                }

            }

            currentFiller = next;
            if (currentFiller == null)
            {
                return;
            }
            currentFiller.onSelected -= SetCurrentFiller;
            currentFiller.Select();
            currentFiller.onSelected += SetCurrentFiller;

            if (currentInput != null)
            {
                // The keypad is moved to the new blank, and an empty blank first gets the keypad
                // value reset so old digits do not carry over.
                currentInput.onValueChanged -= SetCurrentFillerValue;
                if (!currentFiller.IsFilled)
                {
                    (currentInput as NumericalInputBase<uint>).ResetValue();
                }
                currentInput.onValueChanged += SetCurrentFillerValue;
            }

            // Checked on every selection change, so the equation finishes right after the last
            // correct answer.
            ValidateEquation();

        }
        void ValidateEquation()
        {

            if (!AreAllFillersCorrect())
            {
                return;
            }
            endAnim.Play();

            // Removes the selection and the click handlers, so the finished equation no longer
            // reacts to clicks.
            currentFiller = null;
            foreach (var item in fillers.Keys)
            {
                item.onSelected -= SetCurrentFiller;
            }
        }
    }

    public class RoundingQuizConfig : ActivityQuizConfig
    {
        public string Expression { get; set; }
        public int RoundTo { get; set; }
        public bool IntermediateOperation { get; set; }

        public RoundingQuizConfig()
        {
            // Defaults: Back 1, rounding to tens, and no intermediate operation.
            Back = 1;
            RoundTo = 10;
            IntermediateOperation = false;
        }
    }
}

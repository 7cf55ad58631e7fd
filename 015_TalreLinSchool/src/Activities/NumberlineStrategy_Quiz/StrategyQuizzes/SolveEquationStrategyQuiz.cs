/*
 * Asks for the numeric result. Validation disables the keyboard container and validator, hides the
 * equation view, centres the decimal input and requests a value, which is compared with the
 * correct point's decimal value. A wrong answer notifies and reopens the input; hiding the input
 * restores the keyboard.
 */
using TalreLin.NumericalInput;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox;
using UnityEngine;
using UnityEngine.Assertions;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;
using valrovia.ViewSystem;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz.StrategyQuizzes
{
    public class SolveEquationStrategyQuiz : NumberLineStrategyQuizBase
    {
        [SerializeField] private NumberKeyboardValidator  keyboardValidator;
        [SerializeField] private NumericalInputContainer  inputContainer;
        [SerializeField] private KeyboardEquationView     keyboardEquationView;
        

        protected override void QuizTextBoxValidate()
        {
            // A second press while the input is open is ignored.
            if(currentInput.Visible)
            {
                return;
            }
            inputContainer.enabled = keyboardValidator.enabled = false;
            keyboardEquationView.Show(false);
            
            // Moves the input to the origin in x and y while keeping its depth.
            currentInput.Root.transform.position = new Vector3(0,0,currentInput.Root.transform.position.z);
            currentInput.SetPositiveSign(true);
            currentInput.ActiveInvertSign(true);
            currentInput.OnVisibleChange += InputVisibleChange;
            OpenInputAndRequest();
        }

        private async void OpenInputAndRequest()
        {
            var (cancel,result)=  await inputMultiplexer.RequestInput(correctAnswerPoint.DecimalValue); //I use decimal value because we are in solve mode, there's no given number
            
            if (cancel)
            {
                return;
            }

           
            // Exact decimal equality; no tolerance applies.
            if (result == correctAnswerPoint.DecimalValue)
            {
                RightAnswer();
            }
            else
            {
                WrongAnswer();
                // Asks again straight away, repeating until the answer is right or the request is
                // cancelled.
                OpenInputAndRequest();
            }
        }

        protected override void RightAnswer()
        {
            // The handler is removed before hiding, so hiding here does not run ResetInput.
            currentInput.OnVisibleChange -= InputVisibleChange;
            inputMultiplexer.Hide(currentInput);
            
            
            base.RightAnswer();
            
        }

        void InputVisibleChange(IView view)
        {
            if (!view.Visible)
            {
                ResetInput();
            }
        }

        private void ResetInput()
        {
            inputContainer.enabled = keyboardValidator.enabled = true;
            currentInput.ActiveInvertSign(false);
            currentInput.OnVisibleChange -= InputVisibleChange;
        }

        public override void Reset()
        {
            // The keyboard is restored and the handler removed before the base Reset hides the
            // input.
            ResetInput();
            base.Reset();
        }
    }
}

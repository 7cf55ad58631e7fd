/*
 * Runs one listening quiz step. The robot says a random number, or an equation from the config.
 * Then the player types the number or the equation's result. Tapping the robot repeats what it
 * said while it is not talking. An answer stops any repeat and plays success or error feedback,
 * and the step ends through RightAnswer or WrongAnswer.
 */
using System.Collections;
using System.Collections.Generic;
using TalreLin.Entities.Attributes;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.InputType;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.SoundBlitzThousand_Quiz
{
	public class SoundBlitzThousand_Quiz : ActivityQuizController<SoundBlitzThousandQuizConfig>
    {
        [Inject] private NumericalInputMultiplexer inputMultiplexer;

        [Header("Dependencies")]
        [SerializeField] private Robot robot;
        [SerializeField] private FeedbackPlayer endFeedbackPlayer;

        [Header("Debug")]
        [SerializeField, ReadOnlyInInspector] private int currentValue;
        private List<string> equation;

        private Coroutine repeatCoroutine;

        public override void ComputeConfig(SoundBlitzThousandQuizConfig config)
        {
            base.ComputeConfig(config);
            // The step runs as a coroutine so the robot can wait one second and finish speaking
            // before input opens.
            StartCoroutine(StepRoutine(config));
        }

        private IEnumerator StepRoutine(SoundBlitzThousandQuizConfig config)
        {
            robot.State = Robot.RobotState.Idle;
            yield return new WaitForSeconds(1f);
            if (string.IsNullOrEmpty(config.EquationToSay))
            {
                // The integer Random.Range leaves out the upper bound. For example, MinValue 100
                // and MaxValue 1000 give 100 to 999.
                currentValue = Random.Range(config.MinValue, config.MaxValue);
                yield return SayNumber(currentValue);
            }
            else
            {
                // The word list is kept in equation so a tap can replay it and a right answer can
                // extend it.
                equation = SoundEclair_EquationUtil.TransformEquationToWords(config.EquationToSay);
                currentValue = SoundEclair_EquationUtil.ComputeEquationResult(config.EquationToSay);
                yield return SayEquation(equation);
            }

            // Taps are hooked up only after the first reading, so they cannot start a repeat
            // during it.
            robot.onTouched += OnRobotTouched;
            OpenInputAndRequest();
        }

        private void OnRobotTouched()
        {
            // Taps while the robot is talking are ignored, so readings never overlap.
            if (robot.State != Robot.RobotState.Talk)
            {
                if (equation != null)
                {
                    repeatCoroutine = StartCoroutine(SayEquation(equation));
                    return;
                }
                repeatCoroutine = StartCoroutine(SayNumber(currentValue));
            }
        }

        private IEnumerator SayNumber(int value, NbrSoundMgr.Option option = NbrSoundMgr.Option.BASE)
        {
            robot.State = Robot.RobotState.Talk;
            int sound = NbrSoundMgr.PlayNumber(value, NbrSoundMgr.Option.BASE);
            // Waits until the sound manager reports the sentence finished before the robot goes
            // back to Idle.
            yield return new WaitWhile(() => NbrSoundMgr.IsStillPlayingSentence(sound));
            robot.State = Robot.RobotState.Idle;
        }

        private IEnumerator SayEquation(List<string> equation, NbrSoundMgr.Option option = NbrSoundMgr.Option.BASE)
        {
            robot.State = Robot.RobotState.Talk;
            int sound = NbrSoundMgr.PlayNumberSentence(equation, NbrSoundMgr.Option.BASE);
            yield return new WaitWhile(() => NbrSoundMgr.IsStillPlayingSentence(sound));
            robot.State = Robot.RobotState.Idle;
        }

        /// <summary>
        /// After showing the error and a one-second Wrong pose, the step is recorded as wrong and
        /// the progression moves on.
        /// </summary>
        private IEnumerator WrongAnswerCoroutine()
        {
            errorNotifier.DisplayError();
            robot.State = Robot.RobotState.Wrong;
            yield return new WaitForSeconds(1f);
            robot.State = Robot.RobotState.Idle;
            
            WrongAnswer();
            progressionController.ComputeStep();
        }

        private IEnumerator RightAnswerCoroutine()
        {
            robot.State = Robot.RobotState.Happy;
            yield return new WaitForSeconds(.5f);

            if (equation != null)
            {
                // The result is added to the stored word list, so for "3+4" the robot says 3,
                // PLUS, 4, EQUAL, 7.
                equation.Add("EQUAL");
                equation.Add(currentValue.ToString());
                yield return SayEquation(equation,NbrSoundMgr.Option.BASE);
            }
            else
            {
                yield return SayNumber(currentValue, NbrSoundMgr.Option.BASE);
            }

            endFeedbackPlayer.Play();
            yield return new WaitForSeconds(2f);

            RightAnswer();
        }

        /// <summary>
        /// Awaits one numeric answer. If the request is cancelled, the method returns with the tap
        /// handler still attached.
        /// </summary>
        private async void OpenInputAndRequest()
        {
            var (cancelled, result) = await inputMultiplexer.RequestInput<uint>();
            if (cancelled)
            {
                return;
            }
            // Taps are detached, speech is cut, and any repeat coroutine is stopped, so no repeat
            // overlaps the feedback.
            robot.onTouched -= OnRobotTouched;
            NbrSoundMgr.AbortAll();
            if (repeatCoroutine != null) StopCoroutine(repeatCoroutine);
            // The uint answer and the int value are compared as long, so a negative target never
            // matches.
            StartCoroutine(result == currentValue ? RightAnswerCoroutine() : WrongAnswerCoroutine());
        }
    }
}

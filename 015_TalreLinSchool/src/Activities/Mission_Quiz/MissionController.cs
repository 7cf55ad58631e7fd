/*
 * Runs a multi-step quiz over a MissionInfo asset. SetMission stores the mission and resets the
 * step counter. SetStep then builds one question object per question of that step under
 * questionRoot and listens to each one. Every answer change re-tints the validate button by
 * whether all questions have an answer. ValidateStep checks correctness, then either advances or,
 * on the last step, raises the finished event, and it raises the correct or incorrect event.
 * PreviousStep rebuilds the earlier step with its correct answers filled in.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using System;
using Zenject;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Activities.Mission_Quiz
{
    public class MissionController : MonoBehaviour
    {
        /// <summary>
        /// Zenject container used to create the question prefabs, so their injected fields are
        /// filled.
        /// </summary>
        [Inject]
        DiContainer factory;
        [SerializeField]
        private MissionInfo currentMission;
        [SerializeField]
        private int currentStep;
        [SerializeField]
        private RectTransform questionRoot;
        [SerializeField]
        private MissionStepQuestion questionPrefab;
        [SerializeField]
        private Text stepTitle;
        [SerializeField]
        private Color validateEnable;
        [SerializeField]
        private Color validateDisable;
        [SerializeField]
        private Image validateButton;
        [SerializeField]
        private Text validateText;
        [SerializeField]
        private GameObject precButton;
        [SerializeField]
        private Text precText;

        /// <summary>
        /// Holds the questions of the shown step only; each SetStep clears and refills it.
        /// </summary>
        private List<MissionStepQuestion> currentQuestions = new List<MissionStepQuestion>();


        public int CurrentStep => currentStep;

        public event Action<int> onStepCorrect;
        public event Action<int> onStepInCorrect;
        public event Action<MissionInfo> onMissionFinished;

        /// <summary>
        /// Builds no questions; SetStep(0) must follow before the first step appears.
        /// </summary>
        public void SetMission(MissionInfo _mission)
        {
            currentMission = _mission;
            currentStep = 0;
            validateText.text = LegacyLocalizationManager.Get("Gym.MissionQuiz.Validate");
            precText.text = LegacyLocalizationManager.Get("Gym.MissionQuiz.Previous");
        }

        /// <summary>
        /// True only if each question's selection matches its correct set exactly; an empty
        /// question list also gives true.
        /// </summary>
        public bool QuestionsAreCorrect()
        {
            bool l_Result = true;

            for (int i = 0; i < currentQuestions.Count; i++)
            {
                if (!currentQuestions[i].IsValid())
                {
                    l_Result = false;
                    break;
                }
            }


            return l_Result;
        }

        public void SetStep(int _step)
        {
            // An index outside the mission's steps is ignored and leaves the screen as it was.
            if (_step >= 0 && _step < currentMission.Steps.Count)
            {
                validateButton.color = validateDisable;

                currentStep = _step;

                // Old question objects are removed and the list cleared before new ones are made,
                // so stale questions never count toward validation.
                questionRoot.gameObject.ClearAllChild();
                currentQuestions.Clear();

                var step = currentMission.Steps[currentStep];

                var isLastStep = _step == currentMission.Steps.Count - 1;

                // Example: step index 1 of 3 gives the localized step word, then " 2 : ", then the
                // step title. The last step uses the final-step word instead of a number.
                stepTitle.text = isLastStep ? LegacyLocalizationManager.Get("Gym.MissionQuiz.FinalStep") + " : " : LegacyLocalizationManager.Get("Gym.MissionQuiz.Step") + ' ' + (_step + 1).ToString() + " : ";
                
                stepTitle.text += step.StepTitle;

                // The previous button is hidden on the first step.
                precButton.SetActive(_step > 0);

                for (int i = 0; i < step.Questions.Count; i++)
                {
                    var question = step.Questions[i];
                    var stepQuestion = factory.InstantiatePrefabForComponent<MissionStepQuestion>(questionPrefab);
                    stepQuestion.CreateQuestion(question);
                    stepQuestion.transform.SetParent(questionRoot);
                    stepQuestion.transform.localScale = Vector3.one;
                    // Each answer change makes the controller re-evaluate the validate button
                    // tint.
                    stepQuestion.onAnswerSelected += OnQuestionStateChanged;
                    currentQuestions.Add(stepQuestion);
                }
                // Places the container at y -1000, then zeroes its left and right offsets so it
                // spans its parent's width.
                questionRoot.localPosition = new Vector3(0, -1000, 0);
                var off = questionRoot.offsetMin;
                off.x = 0f;
                questionRoot.offsetMin = off;
                off = questionRoot.offsetMax;
                off.x = 0f;
                questionRoot.offsetMax = off;
            }
        }

        protected void OnQuestionStateChanged(MissionStepQuestion _question)
        {
            var allAnswered = AllQuestionsAnswered();
            validateButton.color = allAnswered ? validateEnable : validateDisable;
        }

        /// <summary>
        /// A question counts as answered once it has at least one selection; with no questions the
        /// result is true.
        /// </summary>
        protected bool AllQuestionsAnswered()
        {
            bool allAnswered = true;
            currentQuestions.ForEach(x =>
            {
                if (x.SelectedAnswers.Count == 0)
                {
                    allAnswered = false;
                }
            });
            return allAnswered;
        }

        public void ValidateStep()
        {
            // If any question is unanswered, the call does nothing at all, whatever the button
            // tint shows.
            if (AllQuestionsAnswered())
            {
                var valid = QuestionsAreCorrect();
                var isLastStep = currentStep == currentMission.Steps.Count - 1;
                if (valid)
                {
                    if (isLastStep)
                    {
                        // On the last step no new step is built, and listeners receive the mission
                        // itself.
                        if (onMissionFinished != null) onMissionFinished(currentMission);
                    }
                    else
                    {
                        SetStep(currentStep + 1);
                    }
                    if (onStepCorrect != null) onStepCorrect(currentStep);
                }
                else
                {
                    if (onStepInCorrect != null) onStepInCorrect(currentStep);
                }
            }
        }

        /// <summary>
        /// The earlier step was already passed, so its questions get their correct answers shown
        /// and the button is enabled right away.
        /// </summary>
        public void PreviousStep()
        {
            if (currentStep > 0)
            {
                SetStep(CurrentStep - 1);
                currentQuestions.ForEach(x => x.ForceValidAnswers());
                validateButton.color = validateEnable;
            }
        }

    }
}

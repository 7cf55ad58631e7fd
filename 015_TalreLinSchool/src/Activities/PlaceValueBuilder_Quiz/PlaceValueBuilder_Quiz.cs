/*
 * Builds a place value quiz in which each question becomes a runtime achievement whose target is
 * the solved expression. Keyboard answers and the starting arena are turned into PlaceValueNumbers
 * the same way. In decimal mode every value is multiplied by 1000 and rounded to an integer, so
 * targets, inputs and arena content stay comparable. SetupQuestion stores the question before the
 * base setup runs, and the context view reads that stored question to choose which tools appear.
 */
using System;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using TalreLin.School.Core.Utilities;
using Humanizer;
using JetBrains.Annotations;
using TalreLin.NumericalInput;
using UnityEngine;
using VALROVIA.Achievements;
using TalreLin.NumericalInput.Inputs;
using Zenject;

namespace TalreLin.School.Activities.PlaceValueBuilder_Quiz
{
    public class PlaceValueBuilder_Quiz : AchievementQuiz<PlaceValueBuilderQuizConfig, PlaceValueNumber, decimal>
    {
        [Inject]
        [UsedImplicitly]
        private NumericalInputMultiplexer inputMultiplexer;

        /// <summary>
        /// Set by SetupQuestion and read by SetupQuestionContextView, so it is null until a
        /// question has been set up.
        /// </summary>
        private PlaceValueBuilderQuizConfig configuration;

        [SerializeField]
        private PlaceValueEntityDestroyerViewController placeValueEntityDestroyerViewController;

        [SerializeField] 
        private GameObject spawners;

        [SerializeField] 
        private PlaceValueNumberViewController placeValueNumberViewsController;
        protected override IAchievement GetAchievement(PlaceValueBuilderQuizConfig question)
        {
            var achievement = ScriptableObject.CreateInstance<Achievement>();
            // The question index keeps each generated achievement name distinct.
            achievement.name = "QuizPlaceValueAchievement_" + this.QuestionIndex;
            achievement.ThumbnailType = AchievementThumbnailType.CUSTOM;
            achievement.DontUnload = true;
            var component = achievement.AddComponent<AchievementPlaceValue>();
            component.EquivalenceMode = AchievementEquivalenceMode.Equatable;
            component.Expression = question.QuizValue;
            // The decimal input taken from the multiplexer is used further down to show or hide
            // the decimal dot so it matches the question's mode.
            var verticalInputDecimal = inputMultiplexer.GetInput<decimal>() as NumericalTextInputDecimal;
            if (question.DecimalMode)
            {
                var value = EquationQuizUtility.SolveEquation(question.QuizValue);
                component.DisplayType = DisplayTypeEnum.Numerical;
                // The solved value in thousandths: 2.345 gives 2345, so the target is an integer
                // count.
                component.Target = new PlaceValueNumber(((int)Math.Round(value * 1000f)));
            }
            else
            {   
                component.DisplayType = (DisplayTypeEnum)Enum.Parse(typeof(DisplayTypeEnum), question.DisplayType);
                component.Target = new PlaceValueNumber(EquationQuizUtility.SolveEquation(question.QuizValue));
            }
            // correctValue comes from the target that was built, not from the raw expression
            // string.
            this.correctValue = (decimal)component.Target.GetValue();

            verticalInputDecimal.ActiveDot(question.DecimalMode);

            return achievement;
        }

        protected override void SetupQuestionContextView(AnswerMode mode)
        {
            // Activate the trash can if necessary
            bool spawnMode = mode == AnswerMode.Keyboard;
            
            // The trash shows only in manipulation mode and only when the question doesn't hide
            // it; keyboard mode also hides the spawners and the reset button.
            var displayTrash = !spawnMode && !configuration.HideTrash;
            
            placeValueEntityDestroyerViewController.EnableTrash(displayTrash);

            spawners.SetActive(!spawnMode);
            
            QuizTextBox.EnableResetButton(!spawnMode);

            foreach (var placeValueNumberView in placeValueNumberViewsController.Views)
            {
                placeValueNumberView.SetVisible(true);
                // Each view is made visible first, and then its object is activated only when
                // ShowPlaceValueViews is set.
                placeValueNumberView.gameObject.SetActive(configuration.ShowPlaceValueViews);
            }
        }

        protected override void SetupQuestion(PlaceValueBuilderQuizConfig question)
        {
            configuration = question;
            base.SetupQuestion(question);
        }

        protected override PlaceValueNumber GetManipulativeStateFromInput(decimal value)
        {
            if (question.DecimalMode)
            {
                // Uses the same ×1000 rounding as the target, so a typed 1.5 becomes 1500.
                return new PlaceValueNumber((int)Math.Round(value * 1000));
            }

            return new PlaceValueNumber((float)value);
        }

        protected override PlaceValueNumber GetQuestionInitialState(PlaceValueBuilderQuizConfig question)
        {
            if (question.DecimalMode)
            {
                return new PlaceValueNumber((int)Math.Round(question.ArenaContent * 1000));
            }
            else
            {
                return new PlaceValueNumber(question.ArenaContent);
            }
        }

    }
}

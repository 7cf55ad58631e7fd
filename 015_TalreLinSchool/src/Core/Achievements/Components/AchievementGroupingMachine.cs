/*
 * Turns a configured arithmetic expression into an achievement description and a spoken number
 * sentence for the grouping-machine activity. Initialize rewrites the stored expression and picks
 * the description wording from the question type. Play reads the same expression field, so it
 * speaks whatever Initialize left there. The instance keeps the id of its last sentence so that
 * repeated Play calls don't overlap.
 */
using System;
using System.Linq;
using TalreLin.AccountServices.Localization;
using Humanizer;
using TalreLin.School.Activities.GroupingMachine_Quiz;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Achievements;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementGroupingMachine : AchievementComponent<GroupingMachineSandboxStatus>, IInitializable,
        IAchievementAudioPlayer
    {
        [SerializeField] private string expression;

        public string Expression
        {
            get => expression;
            set => expression = value;
        }

        public DisplayTypeEnum DisplayType
        {
            set => displayType = value;
            get => displayType;
        }

        private DisplayTypeEnum displayType = DisplayTypeEnum.Numerical;

        private QuizQuestionType questionType = QuizQuestionType.Make;

        public QuizQuestionType QuestionType
        {
            set => questionType = value;
            get => questionType;
        }

        /// <summary>
        /// Stays -1 until the first sentence is played. It is kept per instance, unlike the static
        /// ids in sibling components.
        /// </summary>
        private int lastSentenceId = -1;

        public void Initialize()
        {
            // The rewrite is stored back into the field, so ':' becomes '/' for every later use,
            // including Play.
            expression = expression.Replace(":", "/");
            // Variables are shown as question marks in the humanized text.
            string expressionHumanized = new Expression(expression).Humanize(displayType, null,
                ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks);
            switch (questionType)
            {
                case QuizQuestionType.Make:
                {
                    achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" +
                                              expressionHumanized;
                }
                    break;
                case QuizQuestionType.HowMuchQuantity:
                {
                    achievement.Description = LegacyLocalizationManager.Get("Gym.Achievement.HowMuchTotal");
                }
                    break;
                case QuizQuestionType.HowMuchExpression:
                {
                    // Uses the raw expression, e.g. "3+4" gives "3+4=?".
                    achievement.Description = expression + "=?";
                }
                    break;
                // Any other question type leaves the description unchanged.
                default:
                    return;
            }
        }

        public void Play()
        {
            expression.Replace(':', '/');
            var list = new Expression(expression).ToSoundSentence().ToList();
            // Starts a new sentence only after the previous one has finished, so repeated taps
            // don't stack audio.
            if (!NbrSoundMgr.IsStillPlayingSentence(lastSentenceId))
            {
                lastSentenceId = NbrSoundMgr.PlayNumberSentence(list, NbrSoundMgr.Option.BASE);
            }
        }

        public void SetState(GroupingMachineSandboxStatus state)
        {
            Debug.Log("SetState called:" + state);
        }
    }
}

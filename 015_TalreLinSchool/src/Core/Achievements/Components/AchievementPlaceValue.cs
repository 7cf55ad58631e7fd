/*
 * Builds the description and the spoken sentence for a place-value achievement whose target is a
 * place-value number. Initialize picks one of three texts: the raw expression, a humanized
 * expression, or the target's own value. Play speaks the expression.
 */
using System.Linq;
using TalreLin.AccountServices.Localization;
using Humanizer;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Achievements;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementPlaceValue : AchievementComponent<PlaceValueNumber>, IInitializable,
        IAchievementAudioPlayer
    {
        /// <summary>
        /// Static and shared by all instances, so only one sentence plays at a time.
        /// </summary>
        private static int numberSoundLastSentenceId = -1;

        [SerializeField] private string expression;
        [SerializeField] private DisplayTypeEnum displayType;

        public bool IsDecimal { get; set; }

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

        public void Initialize()
        {
            if (expression != string.Empty)
            {
                // Decimal expressions are shown as written, without humanizing.
                if (IsDecimal)
                {
                    achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" +
                                              expression;
                }
                else
                {
                    // Variables appear as question marks.
                    string expressionHumanized = new Expression(expression).Humanize(displayType, null,
                        ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks);
                    achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" +
                                              expressionHumanized;
                }
            }
            else
            {
                // No line break: the target value follows the prompt directly.
                achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") +
                                          Target.GetValue().ToString();
            }
        }

        void IAchievementAudioPlayer.Play()
        {
            // Repeated Play calls are ignored while the last sentence is still playing.
            if (!NbrSoundMgr.IsStillPlayingSentence(numberSoundLastSentenceId))
            {
                numberSoundLastSentenceId = NbrSoundMgr.PlayNumberSentence(
                    new Expression(expression).ToSoundSentence().ToList(),
                    NbrSoundMgr.Option.BASE
                );
            }
        }
    }
}

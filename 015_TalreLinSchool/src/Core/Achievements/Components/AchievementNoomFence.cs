/*
 * Ties an achievement to the fence tool: it passes when the total of all fences equals the
 * configured result, and PullState copies the current total into that result. Initialize writes
 * the description from the expression when one is set, otherwise from the result number. Play
 * speaks the expression.
 */
using System.Linq;
using TalreLin.AccountServices.Localization;
using Humanizer;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Core.Tools.Nums.NoomFence.Scripts;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Achievements;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNoomFence : AchievementComponent, IAchievementAudioPlayer, IAchievementEvaluator,
        IInitializable, IAchievementStatePuller
    {
        /// <summary>
        /// Static, so all fence achievements share one sentence slot and never speak over each
        /// other.
        /// </summary>
        private static int numberSoundLastSentenceId = -1;

        [SerializeField] private string expression;
        [SerializeField] private DisplayTypeEnum displayType;
        [SerializeField] private int result;

        public int Result
        {
            set => result = value;
            get => result;
        }


        public string Expression
        {
            get => expression;
            set => expression = value;
        }

        [Inject] private NoomFenceCreator noomFenceCreator;

        public DisplayTypeEnum DisplayType
        {
            set => displayType = value;
            get => displayType;
        }

        public bool Evaluate()
        {
            // Exact integer comparison against the fence creator's current total.
            return noomFenceCreator.GetTotalFencesValue() == result;
        }

        void IAchievementAudioPlayer.Play()
        {
            if (!NbrSoundMgr.IsStillPlayingSentence(numberSoundLastSentenceId))
            {
                numberSoundLastSentenceId = NbrSoundMgr.PlayNumberSentence(
                    new Expression(expression).ToSoundSentence().ToList(),
                    NbrSoundMgr.Option.BASE
                );
            }
        }

        public void Initialize()
        {
            if (!string.IsNullOrEmpty(expression))
            {
                string expressionHumanized = new Expression(expression).Humanize(displayType, null,
                    ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks);

                // The prompt, a line break, then the expression with variables shown as question
                // marks.
                achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" +
                                          expressionHumanized;
            }
            else
            {
                // No separator here: with result 8 the prompt is followed directly by "8".
                achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") +
                                          result.ToString();
            }
        }

        public void PullState()
        {
            // After this, Evaluate returns true until the fences change.
            result = noomFenceCreator.GetTotalFencesValue();
        }
    }
}

/*
 * Accepts the board when its total, from SushiUtils.EvaluateSushis, equals the integer value of
 * the achievement's expression. Initialize computes that value once with the valrovia Expression
 * evaluator.
 */
using TalreLin.AccountServices;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using UnityEngine;
using VALROVIA.Achievements;
using VALROVIA.Entities;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Activities.SushiArray_Sandbox.Achievements
{
    public class AchievementArraySolveOperation : AchievementSushiArray
    {
        #region private fields and properties

        private int expectedResult;

        #endregion

        #region Unity methods

        public override bool Evaluate()
        {
            return SushiUtils.EvaluateSushis(source.GetState()) == expectedResult;
        }

        public override void Initialize()
        {
            achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" + this.expression;
            var expression = new Expression(this.expression);
            // The evaluated result is converted to text and parsed as an int, so a result such as
            // 2.5 fails and raises FormatException.
            if (!int.TryParse(expression.Evaluate().ToString(), out expectedResult))
                throw new System.FormatException(string.Format("{0} is invalid, expression can not be solved", this.expression));
        }

        #endregion

    }
}

/*
 * Checks whether the sushi arrays on the board show a given division, read from an "a/b"
 * expression. Initialize splits the expression and overwrites the serialized numerator,
 * denominator, quotient and remainder fields, so Evaluate relies on it having run first. Evaluate
 * pulls the board state from the injected source and sorts the arrays by area. It then accepts any
 * of several layouts: one array of denominator by quotient, groups of the quotient, or groups of
 * the divisor. When there is a remainder, the leftover arrays must evaluate to exactly that
 * remainder.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class AchievementArraySolveDivision : AchievementSushiArray
    {
        [SerializeField]
        private int numerator;
        [SerializeField]
        private int denominator;
        [SerializeField]
        private int expectedResult;
        [SerializeField]
        private int rest;

        public override bool Evaluate()
        {
            List<SushiModel> sushiModels = source.GetState();
            var totalValue = SushiUtils.EvaluateSushis(sushiModels);
            // Group by value
            var groups = sushiModels.Where(sushi => sushi.dimensionX * sushi.dimensionY == this.expectedResult).ToList();;
            var otherCards = sushiModels.Except(groups).ToList();
            var arraysOfTheDivisor = sushiModels.Where(sushi => sushi.dimensionX * sushi.dimensionY == this.denominator).ToList();
            var otherCardsDivisor = sushiModels.Except(arraysOfTheDivisor).ToList();
            var currentDividend = sushiModels.Where(sushi => sushi.dimensionX * sushi.dimensionY == this.numerator - this.rest).ToList();
            var otherCardsDividend = sushiModels.Except(currentDividend).ToList();

            // A single array of denominator rows and quotient columns, plus the rest
            var isCompleted = currentDividend.Count == 1
                && currentDividend[0].dimensionY == this.denominator
                && currentDividend[0].dimensionX == this.expectedResult
                && SushiUtils.EvaluateSushis(otherCardsDividend) == rest;

            // With no remainder, each alternative requires that the board holds only the matching
            // arrays, or that the whole board total equals the quotient.
            if (rest == 0) {
                // If there are no rest for the division...
                isCompleted |= expectedResult == totalValue; // ... the sum should be the expected result 
                isCompleted |= groups.Count == this.denominator && sushiModels.Count == groups.Count; // ... or the same group is made by the denominator occurance
                isCompleted |= arraysOfTheDivisor.Count == this.expectedResult && sushiModels.Count == arraysOfTheDivisor.Count;
            } else
            {
                // For 14/4: one array of area 3 and the remaining arrays evaluating to 2.
                isCompleted |= groups.Count == 1 && SushiUtils.EvaluateSushis(otherCards) == rest; // There should be a single group which is the groups which is containing the expected value
                // For 14/4: four arrays of area 3 plus leftovers evaluating to 2.
                isCompleted |= groups.Count == this.denominator && SushiUtils.EvaluateSushis(otherCards) == rest; // Or the same group is made by the denominator occurance
                // For 14/4: three arrays of area 4 plus leftovers evaluating to 2.
                isCompleted |= arraysOfTheDivisor.Count == this.expectedResult && SushiUtils.EvaluateSushis(otherCardsDivisor) == rest;
            }
            return isCompleted;
        }

        public override void Initialize()
        {
            achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + "\n" + this.expression;

            // RemoveEmptyEntries makes "14//4" give two parts, while "14/4/2" gives three and
            // fails. int.TryParse also tolerates spaces around each number.
            var opertions = this.expression.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            var convertionSucceeed = true;
            if (opertions.Length == 2){
                convertionSucceeed &= int.TryParse(opertions[0], out numerator);
                convertionSucceeed &= int.TryParse(opertions[1], out denominator);
            }else{
                convertionSucceeed = false;
            }
            if (convertionSucceeed)
            {
                // Integer division already truncates, e.g. 14/4 gives 3 and 14%4 gives 2. A
                // denominator of 0 raises DivideByZeroException here rather than the
                // FormatException below.
                expectedResult = Mathf.FloorToInt(numerator/denominator);
                rest = numerator % denominator;
            }
            else
                throw new System.FormatException(string.Format("{0} is invalid, expression can not be solved", this.expression));
        }
    }
}

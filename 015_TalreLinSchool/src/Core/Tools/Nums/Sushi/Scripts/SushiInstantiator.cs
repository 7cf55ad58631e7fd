/*
 * Creates Sushi blocks from a prefab through Zenject's IInstantiator, from a model, from two
 * integers or from a text expression. Every path ends in CreateSushi(SushiModel), which sets the
 * values and the division flag and raises OnSushiCreated.
 */
using System;
using UnityEngine;
using Zenject;
using System.Data;
using System.Text.RegularExpressions;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiInstantiator : MonoBehaviour, ISushiCreator
    {
        #region FIELDS
        [Inject] IInstantiator instantiator;

        [SerializeField] private Sushi sushiPrefab;

        /// <summary>
        /// Matches digits, then '*' or '/', then digits, anchored with $ at the end only; the named
        /// division group tells the two forms apart.
        /// </summary>
        private const string expressionPattern = @"(?<expression>(?<multiplcation>(\d+\*\d+$))|(?<division>(\d+\/\d+$)))";

        #endregion

        #region EVENTS
        public event Action<Sushi> OnSushiCreated;
        #endregion

        #region PUBLIC
        public Sushi CreateSushi(SushiModel model)
        {
            Sushi sushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
            // dimensionX becomes the multiplier and dimensionY the multiplicand; the division flag
            // is set after the values.
            sushi.SetValues(model.dimensionX, model.dimensionY);
            sushi.DivisionMode = model.isDivision;
            OnSushiCreated?.Invoke(sushi);
            return sushi;
        }

        public Sushi CreateSushi(int multiplier, int multiplicand, bool division = false)
        {
            var model = new SushiModel();
            model.dimensionX = multiplier;
            model.dimensionY = multiplicand;
            model.isDivision = division;
            return CreateSushi(model);
        }

        public Sushi CreateSushi(string expression)
        {
            var modelSushi = new SushiModel();

            Match math = Regex.Match(expression, expressionPattern, RegexOptions.IgnoreCase);

            if (math.Success)
            {
                // Example: "12/3" matches the division group, splits into "12" and "3", and gives
                // 12 and 3 with isDivision true; "3*4" gives 3 and 4 with isDivision false. Input
                // that does not match throws InvalidExpressionException.
                string[] substrings = expression.Split(new char[] { '*', '/' }, StringSplitOptions.RemoveEmptyEntries);
                modelSushi.dimensionX = int.Parse(substrings[0]);
                modelSushi.dimensionY = int.Parse(substrings[1]);
                modelSushi.isDivision = math.Groups["division"].Success;
            }
            else
            {
                throw new InvalidExpressionException("SushiInstantiator : can not create Sushi from expression " +expression);
            }
            
            return CreateSushi(modelSushi);
        }
        #endregion
    }
}

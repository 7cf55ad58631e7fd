/*
 * Draws a card thumbnail as a fraction graphic. After the base refresh it turns the card's
 * contentText back into plain text, reads it as numerator/denominator, and hands both integers to
 * the serialized FractionView.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TalreLin.School.Core.Tools.Fraction;
using VALROVIA.MathExpression;
using TalreLin.School.Activities.CardLine.Card.View;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Fractions
{
    public class FractionCardThumbnailView : CardThumbnailView
    {
        [Header("Fraction")]
        [FormerlySerializedAs("fractionView")]
        [SerializeField]
        protected FractionView fraction;

        protected override void Refresh()
        {
            base.Refresh();

            var value = MathExpressionFormatter.Unformat(contentText);

            if (!value.Contains("/"))
                throw new System.ArgumentException("contentText argument has not the right format: x/y");

            // Only the first two pieces are read, so "1/2/3" shows 1/2; an input such as "1/"
            // fails the integer parse below and throws.
            var expressions = value.Split('/');

            int numerator = 0;
            int denominator = 0;

            if(!(int.TryParse(expressions[0], out numerator) && int.TryParse(expressions[1], out denominator)))
                throw new System.ArgumentException("contextText " + contentText + " is impossible to parse into valid fraction values");

            fraction.SetFraction(numerator, denominator, true);
        }
    }
}

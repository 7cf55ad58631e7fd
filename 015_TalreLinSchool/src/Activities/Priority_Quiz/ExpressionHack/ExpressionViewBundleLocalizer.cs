/*
 * Builds expression node views through the base bundle, then passes the operator label of each
 * binary-operator token through MathExpressionFormatter.Format, so the viewer shows the
 * formatter's symbols.
 */
using UnityEngine;
using UnityEngine.UI;
using valrovia.ExpressionViewer;
using valrovia.Expressions;
using VALROVIA.MathExpression;
using Zenject;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack
{
    [CreateAssetMenu(fileName = "ExpressionViewBundleLocalizer", menuName = "Tools/Expression/ExpressionViewBundleLocalizer")]
    public class ExpressionViewBundleLocalizer : ExpressionViewBundle
    {
        public override ExpressionNodeView Instantiate(DiContainer injector, Token token, Transform parent)
        {
            var result = base.Instantiate(injector, token, parent);
            if (token.IsBinaryOperator())
            {
                // Expects the binary operator view to have an Operation object with a Text child;
                // every other token keeps the label the base bundle gave it.
                var text = result.GetComponent<ExpressionBinaryOperatorView>().Operation.GetComponentInChildren<Text>();

                text.text = MathExpressionFormatter.Format(text.text);
            }

            return result;
        }
    }
}

/*
 * ScriptableObject factory that turns a token into a node view. Operands get the text view prefab
 * and binary operators get the operator prefab. Both are created through the Zenject container so
 * their injected fields are filled, then given the token text and the configured colour. Any other
 * token throws NotImplementedException.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.Expressions;
using Zenject;

namespace valrovia.ExpressionViewer
{
    [CreateAssetMenu(fileName = "ExpressionViewBundle", menuName = "Tools/Expression/ExpressionViewBundle")]
    public class ExpressionViewBundle : ScriptableObject
    {
        [SerializeField] private ExpressionTokenView expressionTextViewPrefab;
        [SerializeField] private ExpressionBinaryOperatorView expressionBinaryOperatorPrefab;

        [SerializeField] Color textColor = Color.white;

        public virtual ExpressionNodeView Instantiate(DiContainer injector, Token token, Transform parent)
        {
            if (token.IsOperand())
            {
                ExpressionTokenView view = injector.InstantiatePrefabForComponent<ExpressionTokenView>(expressionTextViewPrefab, parent);
                view.Token = token.Text;
                view.GetComponentInChildren<Text>().color = textColor;
                return view;
            }

            if (token.IsBinaryOperator())
            {
                ExpressionBinaryOperatorView view = injector.InstantiatePrefabForComponent<ExpressionBinaryOperatorView>(expressionBinaryOperatorPrefab, parent);
                view.Token = token.Text;
                // Inactive Text children are included, so hidden ones are coloured as well.
                foreach (Text text in view.GetComponentsInChildren<Text>(true))
                {
                    text.color = textColor;
                }
                return view;
            }

            throw new System.NotImplementedException($"Token {token.ToString()} has not a view yet");
        }
    }
}

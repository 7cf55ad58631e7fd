/*
 * Base for operator node views that can wrap themselves in a pair of parenthesis token views.
 * Setting Parenthesis stores the flag and shows or hides both tokens together.
 */
using UnityEngine;

namespace valrovia.ExpressionViewer
{
    public abstract class ExpressionOperatorView : ExpressionNodeView
    {
        [SerializeField] private bool parenthesis = default;
        [SerializeField] private ExpressionTokenView parenthesisLeft = default;
        [SerializeField] private ExpressionTokenView parenthesisRight = default;

        public bool Parenthesis
        {
            get => parenthesis; set
            {
                parenthesis = value;
                parenthesisLeft.gameObject.SetActive(value);
                parenthesisRight.gameObject.SetActive(value);
            }
        }

        public ExpressionTokenView ParenthesisLeft => parenthesisLeft;

        public ExpressionTokenView ParenthesisRight => parenthesisRight;
    }
}

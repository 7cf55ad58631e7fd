/*
 * Builds a tree of node views under an ExpressionView from an Expression tree, acting as an
 * IExpressionVisitor. Build removes the previous views, then the visit methods walk down the
 * expression. The top of viewStack is always the view that receives the next created child, and
 * stack holds the expression ancestors used to decide parentheses. Each created view is reported
 * through the optional onCreate callback before its operands are visited, and the layout is
 * rebuilt immediately at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.Expressions;
using Zenject;

namespace valrovia.ExpressionViewer
{
    public partial class ExpressionViewBuilder : IExpressionVisitor
    {
        public delegate void ExpressionViewBuilderCallback(ExpressionNode node, ExpressionNodeView view);

        private DiContainer injector;
        private ExpressionView view;
        private Expression expression;
        private ExpressionViewBundle bundle;

        private Stack<ExpressionNodeView> viewStack;
        private Stack<ExpressionNode> stack;
        private bool keepNonDiacriticParenthesis;

        private ExpressionViewBuilderCallback onCreate;

        public ExpressionViewBuilder(DiContainer injector, Expression expression, ExpressionView view, ExpressionViewBundle bundle, ExpressionViewBuilderCallback onCreate = null, bool keepNonDiacriticParenthesis = false)
        {
            this.injector = injector;
            this.expression = expression;
            this.view = view;
            this.bundle = bundle;
            this.keepNonDiacriticParenthesis = keepNonDiacriticParenthesis;
            this.onCreate = onCreate;

            stack = new Stack<ExpressionNode>();
            viewStack = new Stack<ExpressionNodeView>();
        }

        /// <summary>
        /// Both stacks are cleared before and after the build so the builder can be reused. The
        /// ExpressionView itself is pushed as the parent of the top-level node.
        /// </summary>
        public void Build()
        {
            stack.Clear();
            viewStack.Clear();

            // Removes all children previously built
            foreach (Transform child in view.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            viewStack.Push(view);
            expression.Accept(this);

            // Forcing the rebuild makes sizes and anchors valid as soon as Build returns.
            LayoutRebuilder.ForceRebuildLayoutImmediate(view.RectTransform);

            stack.Clear();
            viewStack.Clear();
        }

        #region IExpressionVisitor implementation

        public void Visit(Expression expression)
        {
            expression.Root.Accept(this);
        }

        /// <summary>
        /// Visits the operand.
        /// </summary>
        /// <param name="o">The operand.</param>
        public void Visit(ExpressionOperand o)
        {
            // Operands are leaves, so their views are created under the current parent view
            // without being pushed.
            ExpressionNodeView child = viewStack.Peek().AddChild(bundle.Instantiate(injector, o.Token, viewStack.Peek().transform));

            if (onCreate != null)
            {
                onCreate(o, child);
            }
        }

        /// <summary>
        /// Visits the binary.
        /// </summary>
        /// <param name="binary">The binary.</param>
        public void Visit(ExpressionBinaryOperator binary)
        {
            valrovia.Expressions.Token currentToken = binary.Token;
            // At the top level the operator is compared with itself, so it gets parentheses only
            // through keepNonDiacriticParenthesis. isRightOperand is false when the parent is not
            // a binary operator, because the cast then gives null.
            valrovia.Expressions.Token parentToken = (stack.Count > 0) ? stack.Peek().Token : currentToken;
            bool isRightOperand = stack.Count > 0 && ReferenceEquals((stack.Peek() as ExpressionBinaryOperator)?.Right, binary);

            stack.Push(binary);
            viewStack.Push(viewStack.Peek().AddChild(bundle.Instantiate(injector, binary.Token, viewStack.Peek().transform)));

            if (onCreate != null)
            {
                onCreate(binary, viewStack.Peek());
            }

            // Parentheses are shown when the parent's Precedence() exceeds this operator's, or
            // when this node is the right operand of a parent with equal precedence. So a - (b -
            // c) keeps its parentheses while (a - b) - c does not. The flag can also keep
            // parentheses that the token itself carries.
            if (parentToken.Precedence() > currentToken.Precedence() || (isRightOperand && parentToken.Precedence() == currentToken.Precedence()) || (keepNonDiacriticParenthesis && currentToken.Parenthesis))
            {
                (viewStack.Peek() as ExpressionBinaryOperatorView).Parenthesis = true;
            }

            binary.Left.Accept(this);
            binary.Right.Accept(this);

            // These pops match the pushes above, so later siblings attach to the correct parent
            // view.
            stack.Pop();
            viewStack.Pop();
        }

        /// <summary>
        /// Visits the unary operator and its operand; the bundle decides whether the token has a view.
        /// </summary>
        public void Visit(ExpressionUnaryOperator unary)
        {
            stack.Push(unary);
            viewStack.Push(viewStack.Peek().AddChild(bundle.Instantiate(injector, unary.Token, viewStack.Peek().transform)));
            onCreate?.Invoke(unary, viewStack.Peek());
            unary.Operand.Accept(this);
            stack.Pop();
            viewStack.Pop();
        }

        /// <summary>
        /// Visits the function and its arguments in order; the bundle decides whether the token has a view.
        /// </summary>
        public void Visit(ExpressionFunction function)
        {
            stack.Push(function);
            viewStack.Push(viewStack.Peek().AddChild(bundle.Instantiate(injector, function.Token, viewStack.Peek().transform)));
            onCreate?.Invoke(function, viewStack.Peek());
            foreach (var argument in function.Args) argument.Accept(this);
            stack.Pop();
            viewStack.Pop();
        }

        #endregion
    }
}

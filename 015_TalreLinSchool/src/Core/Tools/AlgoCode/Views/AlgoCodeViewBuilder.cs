/*
 * Turns a parsed expression into a tree of node views under a root view by visiting the
 * expression's nodes. Build clears the root's action container, pushes the root on the view stack
 * and visits the expression. Each function instantiates its prefab into the container chosen by
 * the view on top of the stack, pushes itself, visits its arguments and pops, so arguments become
 * children of their function. Operands become leaf views. A function named Do or Sequence, in any
 * letter case, maps onto the root view itself instead of a new instance. Binary and unary
 * operators throw NotSupportedException.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.AlgoCode.Views.Definition;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.Expressions;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeViewBuilder : IExpressionVisitor
    {
        public delegate void AlgoCodeViewBuilderCallback(ExpressionNode node, AlgoCodeNodeView view);
        public const string DoToken = "Do";
        public const string SequenceToken = "Sequence";
        public const string ValueToken = "Value";

        private readonly AlgoCodeView rootView;
        private readonly AlgoCodeViewDefinitionLibrary viewDefinitionLibrary;
        private readonly Expression expression;
        private readonly IInstantiator instantiator;
        private readonly AlgoCodeViewBuilderCallback onCreate;
        private readonly Stack<ExpressionNode> nodeStack;
        private readonly Stack<AlgoCodeNodeView> viewNodeStack;

        public AlgoCodeViewBuilder(AlgoCodeView rootView, AlgoCodeViewDefinitionLibrary viewDefinitionLibrary, Expression expression, IInstantiator instantiator, AlgoCodeViewBuilderCallback onCreate = null)
        {
            this.rootView = rootView;
            this.viewDefinitionLibrary = viewDefinitionLibrary;
            this.expression = expression;
            this.instantiator = instantiator;
            this.onCreate = onCreate;
            this.nodeStack = new Stack<ExpressionNode>();
            this.viewNodeStack = new Stack<AlgoCodeNodeView>();
        }

        public void Visit(Expression expression)
        {
            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand o)
        {
            var token = o.Token;

            // A literal parameter token looks up a definition by its own text. Every other operand
            // uses the shared Value definition.
            var tokenName = token.Type == TokenType.LITERAL_PARAMETER ? token.Text : ValueToken;

            var definition = viewDefinitionLibrary.GetDefinition(tokenName);
            var prefab = definition.Prefab;



            // The operand's parent is the view on top of the stack. GetContainer() passes the
            // parent's current child count, so a set-variable view with no children receives its
            // first operand in the variable slot.
            var container = viewNodeStack.Peek() as IAlgoCodeNodeContainer;

            var nodeView = instantiator.InstantiatePrefabForComponent<AlgoCodeNodeView>(prefab, container.GetContainer());

            var nodeTokenPrinter = nodeView as IAlgoCodeTokenDisplayer;
            if (nodeTokenPrinter != null)
            {
                nodeTokenPrinter.TokenText = token.Text;
            }

            // Initializers attached to the definition run after the token text has been set on the
            // new view.
            foreach (var viewInitializer in definition.GetComponents<IAlgoCodeNodeViewInitializer>())
            {
                viewInitializer.Initialize(nodeView);
            }

            onCreate?.Invoke(o, nodeView);
        }

        public void Visit(ExpressionBinaryOperator binary)
        {
            throw new System.NotSupportedException();
        }

        public void Visit(ExpressionUnaryOperator unary)
        {
            throw new System.NotSupportedException();
        }

        public void Visit(ExpressionFunction function)
        {
            var token = function.Token;
            var isRoot = IsRoot(token);

            var definition = viewDefinitionLibrary.GetDefinition(token.Text);

            // A root function reuses rootView as both container and view, so its arguments land
            // directly in the root's action container.
            var container = isRoot
                ? rootView
                : viewNodeStack.Peek() as IAlgoCodeNodeContainer;

            var nodeView = isRoot
                ? rootView
                : instantiator.InstantiatePrefabForComponent<AlgoCodeNodeView>(definition.Prefab, container.GetContainer());

            nodeStack.Push(function);
            viewNodeStack.Push(nodeView);

            nodeView.Token = token.Text;

            var nodeTokenPrinter = nodeView as IAlgoCodeTokenDisplayer;
            if (nodeTokenPrinter != null)
            {
                nodeTokenPrinter.TokenText = token.Text;
            }

            // This check only matters for a root Do or Sequence, whose path never reads
            // definition.Prefab. Any other function has already used its definition to
            // instantiate.
            if (definition)
                foreach (var viewInitializer in definition.GetComponents<IAlgoCodeNodeViewInitializer>())
                {
                    viewInitializer.Initialize(nodeView);
                }

            onCreate?.Invoke(function, nodeView);

            // Arguments are visited while this view is on top of the stack, so each one is created
            // inside this view's containers, in argument order.
            foreach (var arg in function.Args)
            {
                arg.Accept(this);
            }

            // Popping restores the parent as the top of the stack for this function's remaining
            // siblings.
            viewNodeStack.Pop();
            nodeStack.Pop();
        }

        /// <summary>
        /// The comparison ignores case, so "sequence" or "DO" also count as root.
        /// </summary>
        private static bool IsRoot(Token token)
        {
            return token.Text.Equals(DoToken, System.StringComparison.OrdinalIgnoreCase) || token.Text.Equals(SequenceToken, System.StringComparison.OrdinalIgnoreCase);
        }

        public void Build()
        {
            nodeStack.Clear();
            viewNodeStack.Clear();

            foreach (Transform child in rootView.ActionContainer)
            {
                Object.Destroy(child.gameObject);
            }

            viewNodeStack.Push(rootView);
            expression.Accept(this);

            // Forcing the layout rebuild now lets the layout controllers on the new views, such as
            // the composite row counts, apply in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rootView.RectTransform);

            // Clearing the stacks leaves the builder holding no view references once the build is
            // done.
            nodeStack.Clear();
            viewNodeStack.Clear();

        }
    }
}

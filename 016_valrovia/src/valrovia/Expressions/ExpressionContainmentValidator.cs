/*
 * Finds the parent of a given node by walking the tree with a stack that holds the ancestors of
 * the node being visited; when the target is met, the top of the stack is its parent. Nodes are
 * compared by reference. GetParent returns null when the node is absent, and ContainsNode relies
 * on that to report presence.
 */
using System.Collections.Generic;

namespace valrovia.Expressions {
    public class ExpressionContainmentValidator : IExpressionVisitor {
        private ExpressionNode node;
        private ExpressionNode parent;
        private Stack<ExpressionNode> stack;

        public ExpressionContainmentValidator() {
            this.stack = new Stack<ExpressionNode>();
        }

        public bool ContainsNode(Expression expression, ExpressionNode node) {
            return GetParent(expression, node) != null;
        }

        public ExpressionNode GetParent(Expression expression, ExpressionNode node) {
            // The root has no parent, so it is returned as its own, which keeps ContainsNode true
            // for it and avoids peeking an empty stack.
            if (expression.Root == node) {
                return node;
            }

            Reset(node);

            expression.Accept(this);

            var parent = this.parent;

            // Clearing the target and the stack after the walk means no node references are kept
            // between calls.
            Reset();

            return parent;
        }

        private void Reset() {
            Reset(null);
        }

        private void Reset(ExpressionNode node) {
            this.node = node;
            this.parent = null;
            stack.Clear();
        }

        public void Visit(Expression expression) {
            if (expression.Root == node) {
                this.parent = node;
                return;
            }
            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand operand) {
            if (operand == node) {
                this.parent = stack.Peek();
            }
        }

        public void Visit(ExpressionBinaryOperator binary) {
            if(binary == node) { 
                this.parent = stack.Peek();
                return;
            }

            // The node is pushed before its children and popped after them, so the stack holds
            // exactly the ancestors of whatever is being visited.
            stack.Push(binary);

            binary.Left.Accept(this);
            binary.Right.Accept(this);

            stack.Pop();
        }

        public void Visit(ExpressionUnaryOperator unary) {
            if(unary == node) { 
                this.parent = stack.Peek();
                return;
            }

            stack.Push(unary);

            unary.Operand.Accept(this);

            stack.Pop();
        }

        public void Visit(ExpressionFunction function) {
            if (function == node) {
                this.parent = stack.Peek();
                return;
            }

            stack.Push(function);

            foreach (var arg in function.Args) {
                arg.Accept(this);
            }

            stack.Pop();
        }
    }
}

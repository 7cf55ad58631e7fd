/*
 * Checks whether a binary operator node can fold the operand nearest it on each side into one
 * value, and records those operands and the node's two child subtrees in an ExpressionBinaryMerge.
 * GetMerge sets up the result and walks down from the merging node. The leftSide flag tells the
 * shared Visit methods which way to descend and which operand slot to fill.
 */
using System.Collections.Generic;

namespace valrovia.Expressions {

    public class ExpressionBinaryMergeProvider : IExpressionVisitor {
        private ExpressionBinaryMerge merge;
        private Stack<ExpressionNode> stack;
        private bool leftSide;

        public ExpressionBinaryMergeProvider () {
            this.stack = new Stack<ExpressionNode>();
        }

        public bool CanMerge(Expression expression, ExpressionNode mergingNode, bool considerNonDiacriticParenthesis = false) {
            return GetMerge(expression, mergingNode, considerNonDiacriticParenthesis).Mergeable;
        }

        public ExpressionBinaryMerge GetMerge(Expression expression, ExpressionNode mergingNode, bool considerNonDiacriticParenthesis = false) {
            // The stack is cleared on entry and on exit so each call starts empty, and merge is
            // nulled so the instance keeps no reference to the result.
            stack.Clear();
            this.merge = new ExpressionBinaryMerge(expression, mergingNode, considerNonDiacriticParenthesis);
            mergingNode.Accept(this);
            var merge = this.merge;
            this.merge = null;
            stack.Clear();
            return merge;
        }

        public void Visit(Expression expression) {
            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand operand) {
            if(stack.Count == 0) {
                merge.Mergeable = false;
                return;
            }

            merge.Mergeable = true;

            if (leftSide) {
                merge.LeftOperand = operand;
                return;
            }

            merge.RightOperand = operand;
        }

        public void Visit(ExpressionBinaryOperator binary) {

            // The first binary node reached is the merging node, and its right side is walked only
            // if the left side found an operand.
            if(stack.Count == 0) {
                stack.Push(binary);
                leftSide = true;
                binary.Left.Accept(this);

                if (merge.Mergeable) {
                    leftSide = false;
                    binary.Right.Accept(this);

                    if (merge.Mergeable) {
                        merge.LeftRoot = binary.Left;
                        merge.RightRoot = binary.Right;
                    }
                }

                stack.Pop();
                return;
            }

            var current = binary.Token;
            var head = stack.Peek().Token;
            // Nested operators are compared only with the merging node, which is the sole stack
            // entry; a different precedence, a parenthesis when parentheses are considered, or a
            // type clash under the Conmutative and associativity rules blocks the merge.
            if (head.Precedence() != current.Precedence()
                || ((merge.ConsiderNonDiacriticParenthesis && current.Parenthesis)
                || (!head.Conmutative() && head.Type == current.Type && head.Associativity() == EOperatorAssociativity.None)
                || (head.Conmutative() && head.Type != current.Type))) {
                    merge.Mergeable = false;
                    return;
            }

            // Descent heads toward the merging operator: for (x + 2) + 3 the left walk takes the
            // right child and stops at 2.
            if (leftSide) {
                binary.Right.Accept(this);
                return;
            }

            binary.Left.Accept(this);
        }

        /// <summary>
        /// Unary operators and functions end the walk and block the merge.
        /// </summary>
        public void Visit(ExpressionUnaryOperator unary) {
            merge.Mergeable = false;
            return;
        }

        public void Visit(ExpressionFunction function) {
            merge.Mergeable = false;
            return;
        }


    }
}

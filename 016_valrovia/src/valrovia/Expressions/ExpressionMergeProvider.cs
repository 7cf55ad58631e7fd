/*
 * Chooses the merge analysis for a node by its kind: only binary operators are handled, and their
 * analysis goes to a new ExpressionBinaryMergeProvider. Operands and whole expressions throw
 * InvalidOperationException, and unary operators and functions throw NotSupportedException, so
 * GetMerge returns a result only for a binary node.
 */
using System;

namespace valrovia.Expressions {
    public class ExpressionMergeProvider : IExpressionVisitor {
        private Expression expression;
        private ExpressionMerge merge;
        private bool considerNonDiacriticParenthesis;

        public bool CanMerge(Expression expression, ExpressionNode mergingNode, bool considerNonDiacriticParenthesis = false) {
            return GetMerge(expression, mergingNode, considerNonDiacriticParenthesis).Mergeable;
        }

        /// <summary>
        /// The arguments are kept in fields because the Visit methods take only the node, and merge
        /// is reset so a stale result is never returned.
        /// </summary>
        public ExpressionMerge GetMerge(Expression expression, ExpressionNode mergingNode, bool considerNonDiacriticParenthesis = false) {
            this.expression = expression;
            this.considerNonDiacriticParenthesis = considerNonDiacriticParenthesis;
            merge = null;

            mergingNode.Accept(this);

            return merge;
        }

        public void Visit(Expression expression) {
            throw new InvalidOperationException();
        }

        public void Visit(ExpressionOperand operand) {
            throw new InvalidOperationException();
        }

        public void Visit(ExpressionBinaryOperator binary) {
            merge = new ExpressionBinaryMergeProvider().GetMerge(expression, binary, considerNonDiacriticParenthesis);
        }

        public void Visit(ExpressionUnaryOperator unary) {
            throw new NotSupportedException();
        }

        public void Visit(ExpressionFunction function) {
            throw new NotSupportedException();
        }
    }
}

/*
 * Runs a merge from start to finish: ExpressionMergeProvider analyses the node, and if it is
 * mergeable the node is visited so that a new ExpressionBinaryMerger rewrites the expression in
 * its constructor. TryMerge returns the analysis either way, while Merge throws
 * InvalidOperationException when merging is not possible.
 */
using System;

namespace valrovia.Expressions {
    public class ExpressionMerger : IExpressionVisitor {

        private ExpressionMerge merge;

        public ExpressionMerge TryMerge(Expression expression, ExpressionNode node, bool considerNonDiacriticParenthesis = false) {
            merge = new ExpressionMergeProvider().GetMerge(expression, node, considerNonDiacriticParenthesis);
            // GetMerge has already thrown for anything but a binary node, so visiting here reaches
            // only Visit(ExpressionBinaryOperator).
            if (merge.Mergeable) {
                node.Accept(this);
                return merge;
            }
            return merge;
        }

        public ExpressionMerge Merge(Expression expression, ExpressionNode node, bool considerNonDiacriticParenthesis = false) {
            merge = new ExpressionMergeProvider().GetMerge(expression, node, considerNonDiacriticParenthesis);
            if(merge.Mergeable) {
                node.Accept(this);
                return merge;
            }
            throw new InvalidOperationException("The expression node " + node.ToString() + " cannot be merged");
        }

        public void Visit(Expression expression) {
            throw new InvalidOperationException("Cannot merge the expression itself");
        }

        public void Visit(ExpressionOperand operand) {
            throw new NotSupportedException();
        }

        public void Visit(ExpressionBinaryOperator binary) {
            // The merger instance is discarded, because its constructor does the rewrite.
            new ExpressionBinaryMerger(merge as ExpressionBinaryMerge);
        }

        public void Visit(ExpressionUnaryOperator unary) {
            throw new NotSupportedException();
        }

        public void Visit(ExpressionFunction function) {
            throw new NotSupportedException();
        }
    }
}

/*
 * Applies a merge found by ExpressionBinaryMergeProvider: the constructor walks the expression,
 * evaluates the two operands into the Result operand and puts UpgradeRoot in the merge node's
 * place. The merge node is visited before its parent replaces it, so the value is set before the
 * swap.
 */
using System;

namespace valrovia.Expressions {
    public class ExpressionBinaryMerger : IExpressionVisitor {
        private ExpressionBinaryMerge merge;
        private ExpressionBinaryMergeProvider mergeProvider;

        public ExpressionBinaryMerger(ExpressionBinaryMerge merge) {
            this.merge = merge;
            this.merge.Expression.Accept(this);
        }

        public void Visit(Expression expression) {

            if(expression.Root == merge.MergeNode) {
                expression.Root.Accept(this);
                expression.Root = merge.UpgradeRoot;
                return;
            }

            expression.Root.Accept(this);
        }

        public void Visit(ExpressionOperand operand) {

        }



        public void Visit(ExpressionBinaryOperator binary) {
            if (binary == merge.MergeNode) {
                // The node's token is reused with the two operands and a fresh EvaluationContext;
                // for (x + 2) + 3 this gives 5, which is written into operand 2.
                var newOperation = new ExpressionBinaryOperator(binary.Id, binary.Token, merge.LeftOperand, merge.RightOperand);
                merge.Result.Value = newOperation.Evaluate(new EvaluationContext());
               
                merge.Result.Token.Text = merge.Result.Value.ToString();
                merge.Result.Type = Token.GetTokenType(merge.Result.Value.GetType());
                
                binary.Left.Accept(this);
                binary.Right.Accept(this);

                return;
            }

            if (binary.Left == merge.MergeNode) {
                binary.Left.Accept(this);
                binary.Left = merge.UpgradeRoot;
                // The replacement subtree takes over the merge node's Parenthesis flag.
                binary.Left.Token.Parenthesis = merge.MergeNode.Token.Parenthesis;
                return;
            }

            if (binary.Right == merge.MergeNode) {
                binary.Right.Accept(this);
                binary.Right = merge.UpgradeRoot;
                binary.Right.Token.Parenthesis = merge.MergeNode.Token.Parenthesis;
                return;
            }

            // When both sides are subtrees, the upgrade leaf is replaced by the degraded subtree,
            // which already holds the result, so (x + 2) + (3 + y) becomes (x + 5) + y. The Result
            // check keeps a leaf in place when that leaf is itself the result.
            if(binary.Left == merge.UpgradeLeaf && binary.Left != merge.Result) {
                binary.Left = merge.DegradeRoot;
                return;
            }

            if (binary.Right == merge.UpgradeLeaf && binary.Right != merge.Result) {
                binary.Right = merge.DegradeRoot;
                return;
            }

            binary.Left.Accept(this);
            binary.Right.Accept(this);
        }

        public void Visit(ExpressionUnaryOperator unary) {
            throw new NotSupportedException();
        }

        public void Visit(ExpressionFunction function) {
            throw new NotSupportedException();
        }
    }
}

/*
 * Holds the outcome of a merge analysis, with ExpressionBinaryMerge adding the two operands to
 * combine and the merge node's two child subtrees. Its derived properties pick which child
 * survives (upgrade), which is moved into it (degrade), and which operand receives the value.
 */
namespace valrovia.Expressions {

    public abstract class ExpressionMerge {
        public Expression Expression { get { return expression; } }
        public ExpressionNode MergeNode { get { return mergeNode; } }
        public bool ConsiderNonDiacriticParenthesis { get { return considerNonDiacriticParenthesis; } }
        private Expression expression;
        private ExpressionNode mergeNode;
        private bool considerNonDiacriticParenthesis;
        private bool mergeable;
        public bool Mergeable { get { return mergeable; } internal set { this.mergeable = value; } }

        public ExpressionMerge(Expression expression, ExpressionNode mergeNode, bool considerNonDiacriticParenthesis = false) {
            this.expression = expression;
            // A merge starts as mergeable, and the providers clear the flag when they find an
            // obstacle.
            this.mergeable = true;
            this.mergeNode = mergeNode;
            this.considerNonDiacriticParenthesis = considerNonDiacriticParenthesis;
        }
    }

    public class ExpressionBinaryMerge : ExpressionMerge {


        public ExpressionNode RightRoot { get; internal set; }

        public ExpressionNode LeftRoot { get; internal set; }

        public ExpressionOperand LeftOperand { get; internal set; }
        public ExpressionOperand RightOperand { get; internal set; }

        public ExpressionBinaryMerge(Expression expression, ExpressionNode mergeNode, bool considerNonDiacriticParenthesis = false) : base(expression, mergeNode, considerNonDiacriticParenthesis) {}

        public bool RequiresRestructuring {
            get { return UpgradeRoot != UpgradeLeaf || DegradeRoot != DegradeLeaf; }
        }

        public ExpressionNode UpgradeRoot {
            // A right child other than the right operand is a subtree and is upgraded; otherwise
            // the left side is. For (x + 2) + 3 the upgrade root is x + 2 with leaf 2, and the
            // degrade root and leaf are both 3.
            get { return RightRoot != RightOperand ? RightRoot : LeftRoot; }
        }

        public ExpressionNode DegradeRoot {
            get { return RightRoot != RightOperand ? LeftRoot : RightRoot; }
        }

        public ExpressionNode UpgradeLeaf {
            get { return RightRoot != RightOperand ? RightOperand : LeftOperand; }
        }

        public ExpressionNode DegradeLeaf {
            get { return RightRoot != RightOperand ? LeftOperand : RightOperand; }
        }

        /// <summary>
        /// If the degraded side is a bare operand, the upgrade leaf takes the value (2 in (x + 2) +
        /// 3); otherwise the degrade leaf does (2 in (x + 2) + (3 + y)).
        /// </summary>
        public ExpressionOperand Result { get { return (DegradeLeaf == DegradeRoot ? UpgradeLeaf : DegradeLeaf) as ExpressionOperand; } }
    }
}

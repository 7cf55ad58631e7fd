using System;

namespace valrovia.ExpressionViewer {
    public class ExpressionExponentialOperatorView : ExpressionOperatorView {
        public ExpressionNodeView Base { get; private set; }
        public ExpressionNodeView Exponent { get; private set; }

        public override void Accept(IExpressionViewVisitor visitor) { visitor.Visit(this); }

        public override ExpressionNodeView AddChild(ExpressionNodeView child,
                                                    bool worldPositionStays) {
            if (Base && Exponent) {
                throw new InvalidOperationException("Already base and exponent children");
            }

            // The first child added is the base and the second is the exponent. A third one
            // throws.
            if (!Base) { Base         = child; }
            else { Exponent = child; }

            return base.AddChild(child, worldPositionStays);
        }
    }
}

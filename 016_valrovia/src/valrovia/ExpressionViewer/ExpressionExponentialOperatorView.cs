using System;
using UnityEngine;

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

        /// <summary>
        /// The exponent sits beside the base, raised by half its height: widths add up, the height is the base plus
        /// half the exponent. Height is worked out here too, so the vertical pass is empty.
        /// </summary>
        public override void CalculateLayoutInputHorizontal() {
            preferredSize = Vector2.zero;
            if (Base) { preferredSize = new Vector2(Base.preferredWidth, Base.preferredHeight); }
            if (Exponent) {
                preferredSize.x += Exponent.preferredWidth;
                preferredSize.y =  Mathf.Max(preferredSize.y + Exponent.preferredHeight * 0.5f, Exponent.preferredHeight);
            }
        }

        public override void CalculateLayoutInputVertical() {}
    }
}

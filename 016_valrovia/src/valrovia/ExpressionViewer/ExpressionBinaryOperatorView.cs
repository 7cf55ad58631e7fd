/*
 * Lays out an operator node with at most two operands placed side by side. AddChild fills Left
 * first, then Right, and sets their sibling order. CalculateLayoutInputHorizontal measures the
 * row. SetLayoutHorizontal then gives each child a horizontal anchor slice in proportion to its
 * width, either at once or through tweens added to LayoutAnimation. The anchors, anchored position
 * and size of each laid-out child are registered as driven in tracker.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace valrovia.ExpressionViewer {
    public class ExpressionBinaryOperatorView : ExpressionOperatorView, ILayoutGroup {
        [SerializeField]
        private ExpressionTokenView operation;

        private DrivenRectTransformTracker tracker;

        public ExpressionTokenView Operation {
            get { return operation; }
        }

        public ExpressionNodeView Left { get; private set; }
        public ExpressionNodeView Right { get; private set; }

        public override string Token {
            get { return base.Token; }
            set {
                base.Token = value;
                operation.Token = value;
            }
        }

        public override void Accept(IExpressionViewVisitor visitor) { visitor.Visit(this); }

        public override ExpressionNodeView AddChild(ExpressionNodeView child,
                                                    bool worldPositionStays = true) {
            // A third child throws before base.AddChild, so the node's children are left
            // unchanged.
            if (Left && Right) { throw new InvalidOperationException("Already contains left and right"); }

            base.AddChild(child, worldPositionStays);

            if (!Left) {
                Left = child;
                // When Parenthesis is set, index 1 leaves the first slot to the left parenthesis,
                // which SetLayoutHorizontal pins as first sibling.
                Left.transform.SetSiblingIndex(Parenthesis ? 1 : 0);
            }
            else {
                Right = child;
                // Count() - 1 places Right at the end. SetLayoutHorizontal later moves
                // ParenthesisRight behind it.
                Right.transform.SetSiblingIndex(GetChildren(true).Count() - 1);
            }

            return child;
        }

        public override void CalculateLayoutInputHorizontal() {
            // Reset because the loop accumulates. Children of widths 40, 20 and 30 with heights
            // 10, 25 and 12 give (90, 25).
            preferredSize.x = 0;
            preferredSize.y = 0;

            foreach (var child in GetChildren(false)) {
                preferredSize.x += child.preferredWidth;
                preferredSize.y =  Mathf.Max(child.preferredHeight, preferredSize.y);
            }
        }

        /// <summary>
        /// Height is already computed in the horizontal pass.
        /// </summary>
        public override void CalculateLayoutInputVertical() {}

        public void SetLayoutHorizontal() {
            // Make sure that the parenthesis grid stay on left and right.
            ParenthesisLeft.transform.SetAsFirstSibling();
            ParenthesisRight.transform.SetAsLastSibling();

            // Cleared before re-adding, so children that are no longer laid out stop being driven.
            tracker.Clear();
            int  i            = 0;
            // xPos starts at minus half the total width, so children run left to right from the
            // left edge of a centred row.
            var  halfSize     = new Vector2(-preferredSize.x * 0.5f, 0f);
            var  currentAnch  = Vector2.zero;
            var  xPos         = halfSize.x;
            foreach (var child in GetChildren(false)) {
                tracker.Add(this, child.RectTransform, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDelta);
                var childRt = child.RectTransform;

                var size     = new Vector2(child.preferredWidth, child.preferredHeight);
                var prevAnch = new Vector2(currentAnch.x, 0f);
                // Each slice spans width / preferredWidth. With widths 40, 20 and 30 out of 90,
                // the anchors are 0–0.444, 0.444–0.667 and 0.667–1, each at full height.
                var nextAnch = new Vector2(currentAnch.x + size.x / preferredWidth, 1f);
                var voidAnchPos = Vector2.zero;
                var pos          = new Vector2(xPos, halfSize.y);
                
                if (!AnimatedLayout) {
                    childRt.localPosition = pos;
                    childRt.sizeDelta     = size;
                    childRt.anchorMin     = prevAnch;
                    childRt.anchorMax     = nextAnch;
                    // Zero offsets make the rect fill its anchor slice exactly.
                    childRt.offsetMin = childRt.offsetMax = voidAnchPos;
                }
                else {
                    // All four tweens are inserted at time 0, so they run in parallel. A speed
                    // bump of 2 halves their duration.
                    LayoutAnimation
                        .Insert(0f, DOTween.To(() => childRt.anchorMax, x => childRt.anchorMax = x, nextAnch,
                                                animatedLayoutDuration * (1f / child.AnimatedLayoutSpeedBump)))
                        .Insert(0f, DOTween.To(() => childRt.anchorMin, x => childRt.anchorMin = x,prevAnch,
                                                animatedLayoutDuration * (1f / child.AnimatedLayoutSpeedBump)))
                        .Insert(0f, DOTween.To(() => childRt.offsetMin, x => childRt.offsetMin = x,Vector2.zero,
                                                animatedLayoutDuration * (1f / child.AnimatedLayoutSpeedBump)))
                        .Insert(0f, DOTween.To(() => childRt.offsetMax, x => childRt.offsetMax = x,Vector2.zero,
                                                animatedLayoutDuration * (1f / child.AnimatedLayoutSpeedBump)));
                    // Reset so the bump affects only this one layout pass.
                    child.AnimatedLayoutSpeedBump = 1f;
                }

                xPos       += size.x;
                currentAnch = nextAnch;
                i++;
            }
        }

        public void SetLayoutVertical() {}
    }
}

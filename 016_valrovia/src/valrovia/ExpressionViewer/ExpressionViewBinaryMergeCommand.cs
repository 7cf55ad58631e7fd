/*
 * Animates one binary merge in the expression view: the constructor resolves every node of the
 * merge to its view through the controller, and Merge builds a DOTween sequence that bumps the
 * operator, fades and jumps the two operands together, then runs a reattach callback that swaps in
 * the result token. The reattach step has two forms. When the merge requires restructuring, it
 * rewrites the result text, moves the views under the upgrade root and re-anchors the result token
 * and the parentheses. Otherwise it only rewrites the result text and lets the merge view
 * impersonate the left operand. Merge must run before Complete, which throws while no sequence
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using valrovia.Expressions;
using System;
using DG.Tweening;

namespace valrovia.ExpressionViewer
{
    public class ExpressionViewBinaryMergeCommand : ExpressionViewMergeCommand
    {
        /// <summary>
        /// Hides the base field with a typed view of it. Because the constructor only accepts an
        /// ExpressionBinaryMerge, the cast does not yield null here.
        /// </summary>
        private new ExpressionBinaryMerge merge => base.merge as ExpressionBinaryMerge;
        private bool keepNonDiacriticParenthesis;
        private ExpressionOperatorView mergeView;
        private ExpressionNodeView upgradeRoot;
        private ExpressionNodeView upgradeLeaf;
        private ExpressionNodeView degradeRoot;
        private ExpressionNodeView degradeLeaf;
        private ExpressionNodeView leftRoot;
        private ExpressionNodeView rightRoot;
        private ExpressionTokenView leftOperand;
        private ExpressionTokenView rightOperand;
        private ExpressionTokenView result;

        /// <summary>
        /// The value of the result in generic object form
        /// </summary>
        public object ResultValue { get; private set; }

        /// <summary>
        /// Each lookup goes through the controller's node-to-view dictionary, so any merge node
        /// without a built view throws there. Assignment only happens at construction.
        /// </summary>
        public ExpressionViewBinaryMergeCommand(ExpressionViewController controller, ExpressionBinaryMerge merge) : base(controller, merge)
        {
            this.mergeView = controller.GetExpressionNodeView(merge.MergeNode) as ExpressionOperatorView;
            this.upgradeRoot = controller.GetExpressionNodeView(merge.UpgradeRoot);
            this.upgradeLeaf = controller.GetExpressionNodeView(merge.UpgradeLeaf);
            this.degradeRoot = controller.GetExpressionNodeView(merge.DegradeRoot);
            this.degradeLeaf = controller.GetExpressionNodeView(merge.DegradeLeaf);
            this.leftRoot = controller.GetExpressionNodeView(merge.LeftRoot);
            this.rightRoot = controller.GetExpressionNodeView(merge.RightRoot);
            this.leftOperand = controller.GetExpressionNodeView(merge.LeftOperand) as ExpressionTokenView;
            this.rightOperand = controller.GetExpressionNodeView(merge.RightOperand) as ExpressionTokenView;
            this.result = controller.GetExpressionNodeView(merge.Result) as ExpressionTokenView;
            // The result value is captured once here and is later formatted into the result token
            // during reattach.
            this.ResultValue = merge.Result.Value;
        }

        private bool RequiresRestructuring => merge.RequiresRestructuring;
        /// <summary>
        /// With &amp;&amp; binding tighter than ?:, this reads (Parenthesis &amp;&amp; same
        /// precedence) ? false : true. Parentheses stay only when the merge view already shows them
        /// and its operator ranks like the upgrade root's. Otherwise they fade out.
        /// </summary>
        private bool ParenthesisNeedFade => mergeView.Parenthesis && merge.MergeNode.Token.Precedence() == merge.UpgradeRoot.Token.Precedence() ? false : true;

        public override void Merge(float timeScale = 1f, Action onKill = null)
        {
            // setup (reusable)
            var mergeViews = mergeView.GetChildren(true).ToArray();
            // The merge view needs at least three children: the first is used as the left signed
            // part, the last as the right one and the third as the operator view.
            var leftRootSignedPartView = mergeViews.First();
            var rightRootSignedPartView = mergeViews.Last();
            var operationLeftOperand = leftOperand;
            var operationOperationRootView = mergeViews.ElementAt(2);
            var operationRightOperand = rightOperand;

            // restructuring example: ((2x) + (3)) * x => (2 * (x)) + (3 * (x))
            // re-attach of degraded tree and all
            Action reattach = null;
            if(merge.RequiresRestructuring)
            {
                // In the restructuring case the upgrade root must be a binary operator view,
                // because its Operation and parentheses are read later.
                var upgradeOperation = upgradeRoot as ExpressionBinaryOperatorView;

                reattach = () =>
                {
                    // The result text is only written inside the callback, so it stays hidden
                    // until the operand animation has finished.
                    result.Token = FormatDecimalString(ResultValue, merge.Result.Type, 2);

                    // cross reattach
                    if(degradeRoot is ExpressionBinaryOperatorView)
                    {
                        // Runs only when the degraded root is itself a binary operator view.
                        upgradeLeaf.Impersonate(degradeRoot, false);
                    }

                    // reattach final result token and parenthesis
                    var topLeftPart = leftRootSignedPartView.RectTransform.rect;
                    var bottomLeftOperand = operationLeftOperand.RectTransform.rect;
                    var bottomRightOperand = operationRightOperand.RectTransform.rect;
                    var bottomOperation = operationOperationRootView.RectTransform.rect;
                    var rightPart = rightRootSignedPartView.RectTransform.rect;

                    var targetRect = upgradeOperation.RectTransform.rect;
                    var resultRect = result.RectTransform;
                    var operation = upgradeOperation.Operation.RectTransform;

                    // position the result token correctly
                    // result position in final tree
                    if(result == operationLeftOperand)
                    {
                        // result is placed right of the operation
                        resultRect.anchorMin = new Vector2(operation.anchorMax.x, 0);
                        // Anchors are fractions of the target width. For example,
                        // operation.anchorMax.x 0.6 and operands and operator of 20, 10 and 20 px
                        // in a 200 px target give 0.6 + 50/200 = 0.85. Zeroed offsets make the
                        // rect follow the anchors exactly.
                        resultRect.anchorMax = new Vector2(resultRect.anchorMin.x + (bottomLeftOperand.width + bottomOperation.width + bottomRightOperand.width) / targetRect.width, resultRect.anchorMax.y);
                        resultRect.offsetMin = resultRect.offsetMax = Vector2.zero;
                    }
                    else
                    {
                        // result is placed left of the operation
                        resultRect.anchorMax = new Vector2(operation.anchorMin.x, 1);
                        // Mirror of the other branch. The span ends at the operator's left anchor
                        // and extends leftward by the operands' widths plus the operation's own
                        // rect width.
                        resultRect.anchorMin = new Vector2(resultRect.anchorMax.x - (bottomRightOperand.width + operation.rect.width + bottomLeftOperand.width) / targetRect.width, 0);
                        resultRect.offsetMin = resultRect.offsetMax = Vector2.zero;
                    }


                    // reattach the top structure view to bottom structure
                    mergeView.Impersonate(upgradeRoot, false);

                    // reattatch and configure parenthesis if needed
                    if(!ParenthesisNeedFade)
                    {
                        // Parentheses are only turned on here, in the branch where they were not
                        // faded out during the animation.
                        upgradeOperation.Parenthesis = true;
                        var leftParenthesis = upgradeOperation.ParenthesisLeft;
                        var rightParenthesis = upgradeOperation.ParenthesisRight;

                        // left parenthesis position
                        leftParenthesis.RectTransform.anchorMin = new Vector2(-rightPart.width / targetRect.width, 0);
                        // The left parenthesis sits just outside the target's left edge, with a
                        // width equal to the right part's width.
                        leftParenthesis.RectTransform.anchorMax = new Vector2(0, 1);
                        leftParenthesis.RectTransform.offsetMin = leftParenthesis.RectTransform.offsetMax = Vector2.zero;

                        // right parenthesis position
                        rightParenthesis.RectTransform.anchorMin = new Vector2(resultRect.anchorMax.x, 0);
                        // The right parenthesis starts at the result's right anchor and is as wide
                        // as the top-left part.
                        rightParenthesis.RectTransform.anchorMax = new Vector2(rightParenthesis.RectTransform.anchorMin.x + topLeftPart.width / targetRect.width, 1);
                        rightParenthesis.RectTransform.offsetMin = rightParenthesis.RectTransform.offsetMax = Vector2.zero;
                        // Example: a merge view of 300 px over a target of 200 px gives 1.5, which
                        // is clamped to 1.25. Narrower merge views give 1.
                        rightParenthesis.AnimatedLayoutSpeedBump = Mathf.Clamp(this.mergeView.RectTransform.rect.width / targetRect.width, 1, 1.25f);
                    }
                };
            }
            // no restructuring needed
            else
            {
                reattach = () =>
                {
                    result.Token = FormatDecimalString(ResultValue, merge.Result.Type, 2);
                    // Without restructuring, the merge view simply takes the left operand's place.
                    mergeView.Impersonate(operationLeftOperand, false);
                };
            }

            // animation
            var sequence = DOTween.Sequence();
            Action rebuildLayout = () => LayoutRebuilder.MarkLayoutForRebuild(result.RectTransform);

            // The sequence is stored in the base field so that IsStart, IsComplete, TimeScale and
            // Complete can see it.
            this.sequence = sequence;

            mergeView.AnimatedLayout = true;
            sequence.timeScale = timeScale;
            sequence.Append(operationOperationRootView.Bump());
            // These fades are joined to the bump, so they run alongside it.
            if(ParenthesisNeedFade)
            {
                sequence.Join(leftRootSignedPartView.GetComponentInChildren<Text>().DOFade(0, 0.5f));
                sequence.Join(rightRootSignedPartView.GetComponentInChildren<Text>().DOFade(0, 0.5f));
            }
            // The operator fade is inserted halfway through the duration reached so far, so it
            // starts partway into the bump.
            sequence.Insert(sequence.Duration() * 0.5f, operationOperationRootView.GetComponentInChildren<Text>().DOFade(0, 0.5f));
            sequence.Join(operationLeftOperand.GetComponentInChildren<Text>().DOFade(0, 0.75f));
            sequence.Join(operationRightOperand.GetComponentInChildren<Text>().DOFade(0, 0.75f));
            // The left operand jumps right by half its own width plus half the operator's width,
            // arcing half the merge view's height. The right operand below does the mirror move,
            // so the two meet over the operator.
            sequence.Join(operationLeftOperand.RectTransform.DOJumpAnchorPos(new Vector2(operationLeftOperand.RectTransform.rect.width * 0.5f + operationOperationRootView.RectTransform.rect.width * 0.5f, 0), mergeView.RectTransform.rect.height * 0.5f, 1, 0.75f, true));
            sequence.Join(operationRightOperand.RectTransform.DOJumpAnchorPos(new Vector2(-operationRightOperand.RectTransform.rect.width * 0.5f - operationOperationRootView.RectTransform.rect.width * 0.5f, 0), mergeView.RectTransform.rect.height * 0.5f, 1, 0.75f, true));
            // Two yoyo loops of 0.25 s give a 0.5 s swell and return.
            sequence.Join(operationLeftOperand.transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.25f).SetLoops(2, LoopType.Yoyo));
            sequence.Join(operationRightOperand.transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.25f).SetLoops(2, LoopType.Yoyo));

            // Reattach runs after every operand tween, and the layout rebuild runs after reattach
            // so the new anchors are measured.
            sequence.AppendCallback(() => reattach());
            sequence.AppendCallback(() => rebuildLayout());

            // Joined after the callbacks, so the result's scale and fade-in start once reattach
            // has run.
            sequence.Join(result.transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.25f).SetLoops(2, LoopType.Yoyo));
            sequence.Join(result.GetComponentInChildren<Text>().DOFade(1, 0.5f));
            sequence.OnKill(() =>
            {
                onKill?.Invoke();
                // Clearing the field makes IsStart and IsComplete false and makes Complete throw
                // again.
                this.sequence = null;
            });
            // Through the link, DOTween kills the sequence when the upgrade root's GameObject is
            // destroyed.
            sequence.SetLink(upgradeRoot.gameObject);
        }
        public override void Complete()
        {
            if(sequence == null) throw new InvalidOperationException("Cannot complete before start merge");
            // Passing true fires the pending callbacks, so reattach and the layout rebuild still
            // happen when the animation is skipped.
            sequence.Complete(true);
        }

        private string FormatDecimalString(object resultValue, int resultType, int decimalPartSize = 0)
        {
            // A float literal is treated as real; a real value is formatted specially only when it
            // has more decimals than decimalPartSize, e.g. 2.5 prints plainly with 2 digits but
            // 1.005 does not.
            if(resultType == TokenType.LITERAL_FLOAT) // real
            {
                // This unboxes, so a float-literal result must be boxed as a double.
                var n = (double)resultValue;
                if(n != Math.Round(n, decimalPartSize))
                {
                    return string.Format("{0:0.##…}", resultValue);
                }
            }

            return resultValue.ToString();
        }
    }
}

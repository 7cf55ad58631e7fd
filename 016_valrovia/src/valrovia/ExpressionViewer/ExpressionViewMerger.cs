/*
 * Turns clicks on expression nodes into merges of their parent operator. Each merge is applied to
 * the expression model at once, and an animated view command is queued that Update plays one at a
 * time. When more commands wait behind the one playing, or behind a running layout animation,
 * Update either raises their time scale or completes them, depending on deferredMergeMode.
 * Progress is the share of operator views removed since the controller last set an expression, and
 * it is passed to every event raised here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using valrovia.Expressions;

namespace valrovia.ExpressionViewer
{
    [RequireComponent(typeof(ExpressionViewController))]
    public class ExpressionViewMerger : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector; RequireComponent ensures a controller exists on the object
        /// but does not fill this field.
        /// </summary>
        [SerializeField]
        private ExpressionViewController controller;

        [SerializeField]
        private float mergeTimeScale = 1.0f;

        /// <summary>
        /// Applied to the playing command while others are queued; the layout animation gets half
        /// of it, so 10 gives 5.
        /// </summary>
        [SerializeField]
        private float mergeDeferredTimeScale = 10.0f;

        [SerializeField]
        private DeferredMergeMode deferredMergeMode;


        /// <summary>
        /// Pending commands in the order Merge enqueued them; Update starts at most one per frame.
        /// </summary>
        private Queue<ExpressionViewMergeCommand> queue;
        /// <summary>
        /// Command whose animation is playing, or null when idle; Merging and IsMerging read it.
        /// </summary>
        private ExpressionViewMergeCommand current;
        /// <summary>
        /// Operator view count taken when the expression was set; MergeProgress measures against
        /// this baseline.
        /// </summary>
        private int initialOperatorCount;

        public delegate void ExpressionViewMergerEvent(ExpressionView expression, float progress);
        public delegate void ExpressionViewMergerOperationEvent(ExpressionView expression, ExpressionOperatorView node, float progress);


        public event ExpressionViewMergerEvent onExpressionSet;
        public event ExpressionViewMergerOperationEvent onExpressionMergeUnsuccessfulAttempt;
        public event ExpressionViewMergerOperationEvent onExpressionMergeBegin;
        public event ExpressionViewMergerOperationEvent onExpressionMergeEnd;

        public ExpressionViewController Controller
        {
            get { return controller; }
        }

        public bool Merging
        {
            get { return current != null; }
        }

        public float MergeProgress
        {
            get
            {
                ExpressionView view = Controller.View;
                var opCount = view.Traverse(view, ExpressionNodeView.TraversalType.Preorder, false)
                    .Where(c => c is ExpressionOperatorView)
                    .Count();
                // With 4 operators at set time and 1 left, this gives (4 - 1) / 4 = 0.75; with no
                // operators at set time it divides 0 by 0 and gives NaN.
                return (initialOperatorCount - opCount) / ((float) initialOperatorCount);
            }
        }

        private void Start()
        {
            controller.View.onExpressionNodeClicked += OnExpressionNodeClicked;
            controller.onExpressionSet += OnExpressionSet;

            queue = new Queue<ExpressionViewMergeCommand>();
            RefreshMergeProgress(controller.View);
        }

        private void OnDestroy()
        {
            controller.View.onExpressionNodeClicked -= OnExpressionNodeClicked;
            controller.onExpressionSet -= OnExpressionSet;
        }

        private void OnExpressionSet(ExpressionView expressionView, Expression expression)
        {
            // Resets the baseline before raising the event, so listeners get a progress of 0 for a
            // new expression that has operators.
            RefreshMergeProgress(expressionView);
            if (onExpressionSet != null)
            {
                onExpressionSet(expressionView, MergeProgress);
            }
        }

        private void RefreshMergeProgress(ExpressionView expressionView)
        {
            initialOperatorCount = expressionView.Traverse(expressionView, ExpressionNodeView.TraversalType.Preorder, false)
                .Where(c => c is ExpressionOperatorView)
                .Count();
        }

        private void Update()
        {
            // Guarantees the queue exists before it is read below.
            queue = queue ?? new Queue<ExpressionViewMergeCommand>();
            if (current != null)
            {
                bool isCompleted = false;
                // Hurries the current command only when another is waiting; otherwise it plays at
                // its own pace.
                if (queue.Count > 0)
                {
                    switch (deferredMergeMode)
                    {
                        case DeferredMergeMode.TimeScale:
                            current.TimeScale = mergeDeferredTimeScale;
                            isCompleted = current.IsComplete;
                            break;
                        case DeferredMergeMode.Completion:
                            current.Complete();
                            isCompleted = true;
                            break;
                    }
                }
                else
                {
                    isCompleted = current.IsComplete;
                }

                // Clearing current and returning means the next command is dequeued on a later
                // frame, not this one.
                if (isCompleted)
                {
                    current = null;
                    return;
                }
            }
            else if (queue.Count > 0)
            {
                // A new merge waits until the view no longer has a layout animation; meanwhile
                // that animation is sped up or completed, and this frame ends.
                if (controller.View.LayoutAnimation != null)
                {
                    var sequence = controller.View.LayoutAnimation;
                    switch (deferredMergeMode)
                    {
                        case DeferredMergeMode.TimeScale:
                            sequence.timeScale = mergeDeferredTimeScale * 0.5f;
                            break;
                        case DeferredMergeMode.Completion:
                            sequence.Complete(true);
                            break;
                    }

                    return;
                }

                ExpressionViewMergeCommand next = queue.Dequeue();
                // Skips null commands and commands whose merge node is gone. If every remaining
                // command is skipped, no merge starts.
                while ((next == null || !next.MergeNode) && queue.Count > 0)
                {
                    next = queue.Dequeue();
                }

                // Check merge viability
                if (next != null && next.MergeNode)
                {
                    current = next;
                    ExpressionView expression = next.Expression;
                    ExpressionBinaryOperatorView mergeOperator = next.MergeNode;

                    next.Merge(mergeTimeScale, () =>
                    {
                        // Clears current only when this command is still the recorded one, so a
                        // callback that fires after Update has moved on cannot drop a newer merge.
                        if (ReferenceEquals(next, current))
                        {
                            current = null;
                        }
                        if (onExpressionMergeEnd != null)
                        {
                            onExpressionMergeEnd(expression, mergeOperator, MergeProgress);
                        }
                    });
                }
            }
        }

        private void OnExpressionNodeClicked(ExpressionView view, ExpressionNodeView nodeView, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // A click on any child of an operator view merges that operator; clicks on a node
            // whose parent is not an operator view do nothing.
            if (nodeView != null && nodeView.Parent is ExpressionOperatorView)
            {
                TryMerge(nodeView.Parent as ExpressionOperatorView);
            }
        }

        public bool IsMerging(ExpressionOperatorView o)
        {
            bool isCurrent = current != null && current.MergeNode == o;
            // Also true while a command for the operator is queued but not yet started, so
            // repeated clicks cannot enqueue it twice.
            bool isQueued = (queue.Where(m => m.MergeNode == o).Count()) > 0;

            return isCurrent || isQueued;
        }

        public bool CanMerge(ExpressionNodeView nodeView)
        {
            return controller.Expression.CanMerge(controller.GetExpressionNode(nodeView),
                                                  controller.KeepNonDiacriticParenthesis);
        }

        /// <summary>
        /// Non-throwing entry point: ignores operators already merging and merges when the model
        /// allows it. Otherwise it shakes a binary operator's operation and raises the
        /// unsuccessful-attempt event.
        /// </summary>
        public void TryMerge(ExpressionOperatorView operatorView)
        {
            if (IsMerging(operatorView))
            {
                return;
            }

            ExpressionView expression = operatorView.Root;

            ExpressionNode expressionNode = controller.GetExpressionNode(operatorView);
            ExpressionBinaryMerge mergeOperation = controller.Expression.GetMerge(expressionNode, controller.KeepNonDiacriticParenthesis) as ExpressionBinaryMerge;

            if (mergeOperation.Mergeable)
            {
                Merge(operatorView);
                return;
            }

            if (operatorView is ExpressionBinaryOperatorView)
            {
                (operatorView as ExpressionBinaryOperatorView).Operation.Shake();
            }

            if (onExpressionMergeUnsuccessfulAttempt != null)
            {
                onExpressionMergeUnsuccessfulAttempt(expression, operatorView, MergeProgress);
            }
        }

        /// <summary>
        /// Throwing counterpart of TryMerge: rejects an operator that is already merging or that
        /// the model cannot merge.
        /// </summary>
        public void Merge(ExpressionOperatorView operatorView)
        {
            if (IsMerging(operatorView))
            {
                throw new ArgumentException("The operator " + operatorView.name + " is already merging");
            }

            ExpressionView expression = operatorView.Root;

            ExpressionNode expressionNode = controller.GetExpressionNode(operatorView);
            ExpressionBinaryMerge mergeOperation = controller.Expression.GetMerge(expressionNode, controller.KeepNonDiacriticParenthesis) as ExpressionBinaryMerge;

            if (!mergeOperation.Mergeable)
            {
                throw new ArgumentException("Impossible to merge node");
            }

            // Raised before the model changes, so its progress still counts the operator being
            // merged.
            if (onExpressionMergeBegin != null)
            {
                onExpressionMergeBegin(expression, operatorView, MergeProgress);
            }

            controller.RefreshExpression();

            // The model is merged immediately; the view catches up only when Update plays the
            // queued command.
            controller.Expression.Merge(expressionNode, controller.KeepNonDiacriticParenthesis);
            // Uses Unity's object-to-bool conversion, which is false both for null and for
            // destroyed objects.
            if (operatorView as ExpressionBinaryOperatorView)
            {
                (operatorView as ExpressionBinaryOperatorView).Operation.Bump();
                queue.Enqueue(new ExpressionViewBinaryMergeCommand(controller, mergeOperation));
            }
            else
            {
                throw new NotImplementedException("Only binary operator commands available for now");
            }
        }

        /// <summary>
        /// TimeScale speeds deferred animations up; Completion jumps them straight to their end.
        /// </summary>
        private enum DeferredMergeMode
        {
            TimeScale,
            Completion
        }
    }
}

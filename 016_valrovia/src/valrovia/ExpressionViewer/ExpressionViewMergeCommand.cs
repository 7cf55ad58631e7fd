/*
 * Base for view commands that animate an expression merge. It holds the merge, its operator view,
 * the controller and the running DOTween sequence, and derives start, completion and time-scale
 * state from that sequence.
 */
using System;
using DG.Tweening;
using UnityEngine;
using valrovia.Expressions;

namespace valrovia.ExpressionViewer
{
    /// <summary>
    /// ExpressionViewMergeCommand is an animation specific command. It performs the view animation of an <see cref="ExpressionMerge">
    /// </summary>
    public abstract class ExpressionViewMergeCommand
    {
        protected ExpressionMerge merge;
        protected ExpressionBinaryOperatorView mergeNodeView;
        protected ExpressionViewController controller;
        protected Sequence sequence;

        public abstract void Merge(float timeScale = 1f, Action onKill = null);
        public abstract void Complete();

        public ExpressionView Expression => mergeNodeView.Root;
        public ExpressionBinaryOperatorView MergeNode => mergeNodeView;
        /// <summary>
        /// Both flags are false until Merge assigns the sequence, and false again after a subclass
        /// clears it.
        /// </summary>
        public bool IsStart => sequence != null && sequence.IsPlaying();
        public bool IsComplete => sequence == null ? false : sequence.IsComplete();
        public float TimeScale
        {
            // Reads as 1 before a sequence exists, and writes are ignored then, so the initial
            // scale has to be passed to Merge.
            get => sequence == null ? 1 : sequence.timeScale;
            set
            {
                if(sequence != null)
                {
                    sequence.timeScale = value;
                }
            }
        }

        public ExpressionViewMergeCommand(ExpressionViewController controller, ExpressionMerge merge)
        {
            this.controller = controller;
            this.merge = merge;
            // Yields null when the merge node's view is not a binary operator view, in which case
            // the Expression property would throw.
            this.mergeNodeView = controller.GetExpressionNodeView(merge.MergeNode) as ExpressionBinaryOperatorView;
        }
    }
}

/*
 * Keeps a bounded history of expressions for an expression view controller and restores the latest
 * one on undo. Each controller refresh pushes the current expression unless PushOnRefresh is off,
 * and Undo pops it and rebuilds the view through the controller's animated set. Awake and
 * OnDestroy pair the subscriptions to the refresh event and the button click.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using valrovia.Expressions;

namespace valrovia.ExpressionViewer
{
    public class ExpressionViewHistoryController : MonoBehaviour
    {
        /// <summary>
        /// Occurs when the history is undone by button click
        /// </summary>
        public event ExpressionViewEvent OnUndo;

        [SerializeField]
        private ExpressionViewController controller;
        [SerializeField]
        private Button undoButton;
        [SerializeField]
        private int capacity = 10;
        [SerializeField]
        private bool pushOnRefresh = true;
        /// <summary>
        /// The history of <see cref="Expression">
        /// </summary>
        public ExpressionHistory History => history ??= new ExpressionHistory(capacity);
        /// <summary>
        /// The button used to undo history.
        /// </summary>
        public Button UndoButton
        {
            get => undoButton;
            // The listener is first removed from the current button. A new button is only assigned
            // and subscribed when it is non-null.
            set
            {
                if(undoButton)
                {
                    undoButton.onClick.RemoveListener(OnUndoClick);
                }
                if(value)
                {
                    undoButton = value;
                    undoButton.onClick.AddListener(OnUndoClick);
                }
            }
        }
        /// <summary>
        /// whether or not to push the current expression on refresh
        /// </summary>
        public bool PushOnRefresh
        {
            get => pushOnRefresh;
            set => pushOnRefresh = value;
        }

        private ExpressionHistory history;
        private DG.Tweening.Sequence undoAnimation;

        private void Awake()
        {
            // Routing the serialized button through the setter makes it subscribe exactly once.
            UndoButton = undoButton;
            controller.onExpressionRefresh += OnExpressionRefresh;
        }
        private void OnDestroy()
        {
            // Assigning null removes the click listener from the current button.
            UndoButton = null;
            controller.onExpressionRefresh -= OnExpressionRefresh;
        }
        private void OnEnable()
        {
            if(undoButton)
            {
                // Only the button component is toggled, matching this component's enabled state.
                undoButton.enabled = true;
            }
        }
        private void OnDisable()
        {
            if(undoButton)
            {
                undoButton.enabled = false;
            }
        }

        private void OnExpressionRefresh(ExpressionView expressionView, Expression expression)
        {
            if(pushOnRefresh)
            {
                History.Push(expression);
            }
        }

        private void OnUndoClick()
        {
            Undo();
        }

        public bool Undo(Action onUndoEnd = null)
        {
            // Returns false with no side effect when the history is empty.
            if(History.Size > 0)
            {
                // The entry is popped before the animation starts, and the controller's last
                // parenthesis setting is kept.
                controller.SetExpressionAsync(History.Pop(), controller.KeepNonDiacriticParenthesis)
                    .OnComplete(() =>
                    {
                        // Fires only when the set sequence completes, so an animated set that is
                        // killed early raises neither callback.
                        if(OnUndo != null) OnUndo(controller.View);
                        if(onUndoEnd != null) onUndoEnd();
                    });
                return true;
            }
            return false;
        }
    }
}

using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using valrovia.Expressions;
using Zenject;

namespace valrovia.ExpressionViewer
{
    /// <summary>
    /// Owns the parsed expression and the map from node id to node view, so game code can move
    /// between model nodes and their on-screen views.
    /// </summary>
    public class ExpressionViewController : MonoBehaviour
    {
        /// <summary>
        /// Occurs when the expression is set
        /// </summary>
        public event ExpressionViewControllerEvent onExpressionSet;
        /// <summary>
        /// Occurs when the expression is refreshed
        /// </summary>
        public event ExpressionViewControllerEvent onExpressionRefresh;

        // setup
        [Inject]
        private DiContainer injector;
        [SerializeField]
        private bool setOnStart = true;
        [SerializeField]
        private string inputExpression;
        [SerializeField]
        private ExpressionView view;
        [SerializeField]
        private ExpressionViewBundle bundle;
        [SerializeField]
        private bool keepNonDiacriticParenthesis;

        [Header("Debug Actions")]
        [SerializeField]
        private bool rebuild;

        /// <summary>
        /// the input expression string
        /// </summary>
        public string InputExpression => inputExpression;
        /// <summary>
        /// The <see cref="Expression"> this controller refers to
        /// </summary>
        public Expression Expression => expression;
        /// <summary>
        /// The view of the <see cref="ExpressionView"> for this controller
        /// </summary>
        public ExpressionView View => view ??= GetComponent<ExpressionView>();
        /// <summary>
        /// The bundle used to instantiate <see cref="ExpressionBinaryOperatorView"> and <see cref="ExpressionTokenView">
        /// </summary>
        public ExpressionViewBundle Bundle => bundle;
        /// <summary>
        /// the value of the <see cref="keepNonDiacriticParenthesis"> when the expression was set
        /// </summary>
        public bool KeepNonDiacriticParenthesis => keepNonDiacriticParenthesis;

        /// <summary>
        /// Replaced on every SetExpression; the node view map is cleared and refilled from the same
        /// build, so the two always describe one tree.
        /// </summary>
        private Expression expression;
        private Sequence setSequence;
        /// <summary>
        /// Keyed by node id and filled only through the builder callback; GetExpressionNodeView
        /// throws for an id that was never built.
        /// </summary>
        private Dictionary<int, ExpressionNodeView> expressionNodeViewMap;

        private void OnValidate()
        {
            // Inspector toggle that acts like a button: it is reset before rebuilding so the
            // rebuild runs once per tick.
            if(rebuild)
            {
                rebuild = false;
                SetExpression();
            }
        }

        private void Awake()
        {
            // Created in Awake so it exists before Start or any outside call to SetExpression.
            expressionNodeViewMap = new Dictionary<int, ExpressionNodeView>();
        }

        private void Start()
        {
            if(setOnStart)
            {
                SetExpression();
            }
        }

        /// <summary>
        /// Notifies the listeners that the current expression was refreshed
        /// </summary>
        public void RefreshExpression()
        {
            // Passes the current view and expression unchanged; the history controller pushes this
            // expression when asked to.
            if(onExpressionRefresh != null) onExpressionRefresh(view, expression);
        }
        /// <summary>
        /// Makes a new expression from <see cref="InputExpression"> and builds the whole thing
        /// </summary>
        public void SetExpression()
        {
            SetExpression(inputExpression, keepNonDiacriticParenthesis);
        }
        /// <summary>
        /// Makes a new expression and builds the whole thing
        /// </summary>
        /// <remarks>
        /// <param>
        /// <paramref name="inputExpression"> must be a valid expression
        /// </param>
        /// </remarks>
        /// <param name="inputExpression"></param>
        /// <param name="keepNonDiacriticParenthesis"></param>
        public void SetExpression(string inputExpression, bool keepNonDiacriticParenthesis = false)
        {
            SetExpression(new Expression(inputExpression), keepNonDiacriticParenthesis);
        }
        /// <summary>
        /// Makes a new expression and builds the whole thing
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="keepNonDiacriticParenthesis"></param>
        public void SetExpression(Expression expression, bool keepNonDiacriticParenthesis = false)
        {
            this.expression = expression;
            this.keepNonDiacriticParenthesis = keepNonDiacriticParenthesis;
            // The input string is rewritten from the printed expression, so InputExpression always
            // matches what is shown.
            inputExpression = expression.Print();
            // Layout animation is turned off during a full rebuild so new views snap into place
            // instead of tweening from stale positions.
            view.AnimatedLayout = false;
            // Cleared before building because the builder reports every node again through
            // OnExpressionNodeViewAdded.
            expressionNodeViewMap.Clear();
            new ExpressionViewBuilder(injector, expression, view, bundle, OnExpressionNodeViewAdded, keepNonDiacriticParenthesis).Build();

            if(onExpressionSet != null) onExpressionSet(view, expression);
        }

        /// <summary>
        /// Makes a new expression and builds the whole thing with some animations and sequences
        /// </summary>
        /// <remarks>
        /// uses the current <see cref="Expression"> to build
        /// </remarks>
        public Sequence SetExpressionAsync()
        {
            return SetExpressionAsync(expression, keepNonDiacriticParenthesis);
        }
        /// <summary>
        /// Makes a new expression and builds the whole thing with some animations and sequences
        /// </summary>
        /// <remarks>
        /// <param>
        /// <paramref name="expression"> must represent a valid expression
        /// </param>
        /// </remarks>
        /// <param name="expression"></param>
        /// <param name="keepNonDiacriticParenthesis"></param>
        public Sequence SetExpressionAsync(Expression expression, bool keepNonDiacriticParenthesis = false)
        {
            // Only one set animation may run; killing the previous one prevents two callbacks from
            // rebuilding the tree in turn.
            setSequence?.Kill();
            setSequence = DOTween.Sequence();

            // The fade-out is skipped when the view is already invisible, so the rebuild callback
            // runs at once.
            if(view.CanvasGroup.alpha > 0) setSequence.Append(view.CanvasGroup.DOFade(0, 0.25f));
            // The rebuild happens only after the fade-out, hidden from the player; the new tree
            // then scales to 1.2 while fading in over 0.5 s and settles back to 1 with an
            // overshoot, about 1.25 s total when visible.
            setSequence.AppendCallback(() => SetExpression(expression, keepNonDiacriticParenthesis));
            setSequence.Append(view.transform.DOScale(1.2f, 0.5f));
            setSequence.Join(view.CanvasGroup.DOFade(1, 0.5f));
            setSequence.Append(view.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
            // Clears the field on kill so a finished sequence is not killed again later.
            setSequence.OnKill(() => setSequence = null);

            return setSequence;
        }

        private void OnExpressionNodeViewAdded(ExpressionNode node, ExpressionNodeView view)
        {
            // The indexer overwrites, so a duplicate id keeps the latest view.
            expressionNodeViewMap[node.Id] = view;
        }
        private void OnExpressionNodeRemoved(ExpressionNode node)
        {
            var nodeView = expressionNodeViewMap[node.Id];
            expressionNodeViewMap.Remove(node.Id);
        }

        public ExpressionNode GetExpressionNode(ExpressionNodeView view)
        {
            // Linear search over all views; returns null when the view belongs to no node of the
            // current expression.
            foreach(var pair in this.expressionNodeViewMap)
            {
                if(pair.Value == view)
                {
                    return expression.GetNode(pair.Key);
                }
            }

            return null;
        }

        public ExpressionNodeView GetExpressionNodeView(ExpressionNode node)
        {
            return expressionNodeViewMap[node.Id];
        }

        public delegate void ExpressionViewControllerEvent(ExpressionView expressionView, Expression expression);
    }
}

using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace valrovia.ExpressionViewer
{
    /// <summary>
    /// Highlights every operator the merger can merge on request, and counts requests against an
    /// optional limit.
    /// </summary>
    public class ExpressionViewMergeHintController : MonoBehaviour
    {
        /// <summary>
        /// Occurs when the hint is accepted and displayed
        /// </summary>
        public event ExpressionViewEvent onHintAccepted;
        /// <summary>
        /// Occurs when the hint is refused but the request button still clickable
        /// </summary>
        public event ExpressionViewEvent onHintRefused;

        [Header("Dependencies")]
        [SerializeField]
        private ExpressionView view;
        [SerializeField]
        private ExpressionViewMerger merger;
        [SerializeField]
        private int usedHints = 0;

        [Header("Parameters")]
        [SerializeField]
        private Color hintColor = Color.green;
        [Tooltip("maxHints == -1 means no max hints")]
        [SerializeField]
        private int maxHints = -1;
        [SerializeField]
        private bool considerNonDiacriticParenthesis;
        [SerializeField]
        private Button hintRequestButton;

        private Dictionary<ExpressionTokenView, Sequence> hintSequenceMap;
        private Tween hintShake;

        /// <summary>
        /// The maximum amount of hints. Set to -1 to allow unlimited hints
        /// </summary>
        public int MaxHints { get => maxHints; set => maxHints = value; }
        /// <summary>
        /// The amount of hints already used. Please be aware that this is a pure value. You may set the value as convenient as you like in case you do not want to use it at that moment
        /// </summary>
        public int UsedHints { get => usedHints; set => usedHints = value; }
        /// <summary>
        /// Whether or not to consider non diacritic parenthesis when hinting available path for binary merge
        /// </summary>
        public bool ConsiderNonDiacriticParenthesis { get => considerNonDiacriticParenthesis; set => considerNonDiacriticParenthesis = value; }
        /// <summary>
        /// whether or not to enable this instance
        /// </summary>
        public bool Enabled { get => hintRequestButton.enabled; set => hintRequestButton.enabled = value; }

        private void Start()
        {
            if(!view)
            {
                // Missing references fail at Start rather than on the first click.
                throw new System.NullReferenceException($"view is null in {name}");
            }
            if(!merger)
            {
                throw new System.NullReferenceException($"merger is null in {name}");
            }
            if(!hintRequestButton)
            {
                throw new System.NullReferenceException($"hintRequestButton is null in {name}");
            }

            hintSequenceMap = new Dictionary<ExpressionTokenView, Sequence>();
            hintRequestButton.onClick.AddListener(OnHintRequest);
        }
        private void OnDestroy()
        {
            hintRequestButton.onClick.RemoveListener(OnHintRequest);
        }

        private void OnHintRequest()
        {
            // -1 means unlimited; otherwise a request beyond the limit is refused and the button
            // shakes.
            if(maxHints == -1 || usedHints < maxHints)
            {
                ++usedHints;
                DisplayHint();
            }
            else
            {
                if(hintShake != null)
                {
                    // A repeated refusal while the shake runs only restarts it, and onHintRefused
                    // is raised only when a new shake is created.
                    hintShake.Restart(true);
                }
                else
                {
                    hintShake = hintRequestButton.GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 10).OnKill(() => hintShake = null).SetLink(gameObject);
                    if(onHintRefused != null) onHintRefused(view);
                }
            }
        }
        /// <summary>
        /// Display hints in the current view specified in <see cref="view">
        /// </summary>
        public void DisplayHint() => DisplayHint(considerNonDiacriticParenthesis);
        /// <summary>
        /// Display hints in the current view specified in <see cref="view">
        /// </summary>
        /// <param name="considerNonDiacriticParenthesis"></param>
        public void DisplayHint(bool considerNonDiacriticParenthesis)
        {
            // Preorder walk over binary operators, keeping those the merger accepts; the
            // parenthesis flag passed in is not used in this query.
            var q = view.Traverse(view, ExpressionNodeView.TraversalType.Preorder, false).Where(n => n is ExpressionBinaryOperatorView).Select(n => n as ExpressionBinaryOperatorView).Where(o => merger.CanMerge(o));
            foreach(var o in q)
            {
                hintSequenceMap.TryGetValue(o.Operation, out var h);
                var s = o.Operation.Bump();
                // Bump may hand back the sequence already running for this operator; it is tinted
                // only when it is new, so a repeated hint does not stack colour tweens.
                if(h != s)
                {
                    hintSequenceMap[o.Operation] = s;
                    // The bump's own kill callback is kept and chained so it still runs before the
                    // map entry is removed.
                    var internalKill = s.onKill;
                    // Tints the operator to the hint colour for half the bump and back for the
                    // other half.
                    s.Insert(0, o.Operation.GetComponentInChildren<Text>().DOColor(hintColor, s.Duration() * 0.5f).SetLoops(2, LoopType.Yoyo));
                    s.OnKill(() =>
                    {
                        internalKill();
                        hintSequenceMap.Remove(o.Operation);
                    });
                }
            }

            if(onHintAccepted != null) onHintAccepted(view);
        }
    }
}

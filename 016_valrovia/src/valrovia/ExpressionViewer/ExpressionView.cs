/*
 * Root view of an expression display that also acts as a Unity layout group. It scales its first
 * active child node to fit inside its own rectangle by placing that child's anchors, keeping the
 * child's preferred aspect ratio. The layout is applied at once or tweened through a DOTween
 * sequence that child nodes reach through LayoutAnimation. Its own size is capped to MaxSize, a
 * locale change starts an animated relayout, and clicks passed on by nodes are raised as
 * onExpressionNodeClicked.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using Zenject;

namespace valrovia.ExpressionViewer
{
    /// <summary>
    /// A ViewGroup that arranges the nodes of a math expression.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Canvas))]
    public class ExpressionView : ExpressionNodeView, ILayoutGroup, ILocaleHandler
    {
        [Inject]
        private LocaleManager localeManager = null;

        [SerializeField] Canvas canvas;
        [SerializeField] private Vector2 maxSize = new Vector2(1000, 300);
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private bool rebuildOnStart;
        [SerializeField] private bool animatedLayout;
        [SerializeField] private ViewMode viewMode;

        [Header("Debug")]
        [SerializeField] private Gradient gizmoColors;
        [SerializeField] private bool gizmoEnabled;
        [SerializeField] private ExpressionNodeView.TraversalType gizmoTraversalType;

        /// <summary>
        /// Records which RectTransform properties of the root child this view drives. It is cleared
        /// at every horizontal layout pass.
        /// </summary>
        private DrivenRectTransformTracker tracker;
        private Sequence sequence;

        public delegate void ExpressionNodeViewEvent(ExpressionView view, ExpressionNodeView nodeView, PointerEventData data);

        public enum ViewMode
        {
            FitInView,
        }

        private Vector3[] corners = new Vector3[4];

        public event ExpressionNodeViewEvent onExpressionNodeClicked;

        /// <summary>
        /// Animation is never reported in edit mode, so editor rebuilds always apply the layout
        /// instantly.
        /// </summary>
        public override bool AnimatedLayout { get => animatedLayout && Application.isPlaying ; set => animatedLayout = value; }
        public override Sequence LayoutAnimation => sequence;

        public Vector2 MaxSize
        {
            // A rebuild is marked only when the value actually changes.
            get => maxSize; set
            {
                if (maxSize != value)
                {
                    maxSize = value;
                    LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
                }
            }
        }

        public CanvasGroup CanvasGroup => canvasGroup;

        public Canvas Canvas => canvas;

        #region MonoBehaviour

        protected override void Start()
        {
            base.Start();

            if (localeManager != null)
            {
                localeManager.RegisterLocaleHandler(this);
            }

            if (rebuildOnStart)
            {
                LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
            }
        }

        protected override void OnDestroy()
        {
            if (localeManager != null)
            {
                localeManager.UnregisterLocaleHandler(this);
            }

            if (sequence != null)
            {
                sequence.Kill();
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
        }

        private void ConstrainViewSize()
        {
            ConstrainAxis(RectTransform.Axis.Horizontal);
            ConstrainAxis(RectTransform.Axis.Vertical);
        }

        /// <summary>
        /// Shrinks the axis to maxSize when the rect is larger and leaves a smaller rect alone, so
        /// maxSize is only an upper bound. Indexing a Vector2 with the axis value picks x for
        /// Horizontal and y for Vertical.
        /// </summary>
        private void ConstrainAxis(RectTransform.Axis axis)
        {
            if (RectTransform.rect.size[(int)axis] > maxSize[(int)axis])
            {
                RectTransform.SetSizeWithCurrentAnchors(axis, maxSize[(int)axis]);
            }
        }

        void OnDrawGizmos()
        {
            if (gizmoEnabled)
            {
                int i = 0;
                int count = GetNodeCount();
                // A count of 1 means only this view exists, and returning here avoids dividing by
                // zero in the gradient position below. With 5 nodes, the positions run 0, 0.25,
                // 0.5, 0.75 and 1 in traversal order.
                if (count - 1 == 0) return;

                foreach (ExpressionNodeView view in Traverse(this, gizmoTraversalType))
                {
                    Color color = gizmoColors.Evaluate((float)i / (count - 1));

                    view.RectTransform.GetWorldCorners(corners);
                    Gizmos.color = color;
                    // The cube's size is the node's world-space width and height, taken from its
                    // corners.
                    Gizmos.DrawCube(view.transform.position, new Vector3(corners[2].x - corners[1].x, corners[1].y - corners[0].y));
                    i++;
                }
            }
        }

        #endregion MonoBehaviour

        #region ExpressionNodeView

        public override void Accept(IExpressionViewVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion ExpressionNodeView

        #region ILayoutElement

        public override void CalculateLayoutInputHorizontal()
        {
        }

        public override void CalculateLayoutInputVertical()
        {
        }

        #endregion ILayoutElement

        #region ILayoutGroup

        /// <summary>
        /// The whole fit runs here, since SetLayoutVertical does nothing. Only the first active
        /// child is laid out.
        /// </summary>
        public void SetLayoutHorizontal()
        {
            if (!IsActive()) return;

            if (GetChildren(false).Count() == 0) return;

            // Any earlier animation is killed in both branches so it cannot keep writing anchors
            // over the new layout. An animated pass then starts a new sequence linked to this
            // GameObject.
            if (AnimatedLayout)
            {
                if (sequence != null)
                {
                    sequence.Kill();
                }
                sequence = DOTween.Sequence().SetLink(gameObject);
            }
            else
            {
                if (sequence != null)
                {
                    sequence.Kill();
                }
            }

            ConstrainViewSize();

            tracker.Clear();

            var rect = RectTransform.rect;
            var availableRatio = rect.width / rect.height;
            var rootChild = GetChildren(false).First();
            var rootRectTransform = rootChild.RectTransform;
            var rootRatio = rootChild.preferredWidth / rootChild.preferredHeight;
            Vector2 sizeDelta = Vector2.zero;
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.zero;
            Vector2 offsetMin = Vector2.zero;
            Vector2 offsetMax = Vector2.zero;

            // Compares width-to-height ratios. With a 1000x300 rect (ratio 3.33), a 500x100 child
            // (ratio 5) is wider: scaledRatio is 0.667, and the anchors span the full width and y
            // from 0.167 to 0.833, giving 1000x200. A 200x100 child (ratio 2) takes the else
            // branch: scaledRatio is 0.6, and the anchors span x from 0.2 to 0.8, giving 600x300.
            // Either way the child keeps its ratio and is centred.
            if (rootRatio > availableRatio)
            {                
                // Only this branch registers the child with the tracker as fully driven.
                tracker.Add(this, rootRectTransform, DrivenTransformProperties.All);

                var scaledRatio = availableRatio / rootRatio;
                anchorMin = new Vector2(0f, 0.5f - scaledRatio * 0.5f);
                anchorMax = new Vector2(1, 0.5f + scaledRatio * 0.5f);
            }
            else
            {
                var scaledRatio = rootRatio / availableRatio;
                anchorMin = new Vector2(0.5f - scaledRatio * 0.5f, 0f);
                anchorMax = new Vector2(0.5f + scaledRatio * 0.5f, 1);
            }

            // On the instant path, zero offsets and a zero size delta make the child's rect
            // exactly its anchor area.
            if (!AnimatedLayout)
            {
                rootRectTransform.localPosition = new Vector2(RectTransform.rect.width * 0.5f, RectTransform.rect.height * 0.5f);
                rootRectTransform.sizeDelta = sizeDelta;
                rootRectTransform.anchorMin = anchorMin;
                rootRectTransform.anchorMax = anchorMax;
                rootRectTransform.offsetMin = rootRectTransform.offsetMax = offsetMin;
                return;
            }

            // Insert all animations (for sequence to work properly)
            sequence.Insert(0, DOTween.To(() => rootRectTransform.anchorMax, x => rootRectTransform.anchorMax = x, anchorMax, animatedLayoutDuration));
            // All four tweens are inserted at time 0, so they run in parallel over
            // animatedLayoutDuration.
            sequence.Insert(0, DOTween.To(() => rootRectTransform.anchorMin, x => rootRectTransform.anchorMin = x, anchorMin, animatedLayoutDuration));
            sequence.Insert(0, DOTween.To(() => rootRectTransform.offsetMin, x => rootRectTransform.offsetMin = x, offsetMin, animatedLayoutDuration));
            sequence.Insert(0, DOTween.To(() => rootRectTransform.offsetMax, x => rootRectTransform.offsetMax = x, offsetMax, animatedLayoutDuration));

            // Clearing the field on kill lets later passes and LayoutAnimation see that no
            // animation is running.
            sequence.OnKill(() =>
            {
                sequence = null;
            });
        }

        public void SetLayoutVertical()
        { }

        #endregion ILayoutGroup

        #region IPointerClickHandler

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onExpressionNodeClicked != null)
            {
                // selectedObject is set by the node that was tapped. A tap on the root itself
                // leaves it unset, in which case no node view is passed.
                var selected = eventData.selectedObject;
                onExpressionNodeClicked(this, selected != null ? selected.GetComponent<ExpressionNodeView>() : null, eventData);
            }
        }

        #endregion IPointerClickHandler

        #region ILocaleHandler

        /// <summary>
        /// A locale change can change token texts and sizes, so the next layout pass is marked and
        /// will be animated. AnimatedLayout stays on afterwards.
        /// </summary>
        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            AnimatedLayout = true;
            LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
        }

        #endregion ILocaleHandler
    }
}

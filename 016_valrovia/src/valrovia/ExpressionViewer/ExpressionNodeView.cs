/*
 * Base class for one node of an on-screen expression tree, where the node tree is the Unity
 * transform hierarchy itself: a node's children are its direct child transforms that carry a node
 * view. It reports preferred sizes to Unity's layout system through ILayoutElement. GetChildren
 * underlies the preorder, postorder and level-order traversals and the count and depth queries.
 * Animation state is read from the enclosing ExpressionView through Root, and clicks are passed on
 * to that root with this node recorded as the selected object.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace valrovia.ExpressionViewer
{
    public abstract class ExpressionNodeView : UIBehaviour, ILayoutElement, IPointerClickHandler
    {
        [SerializeField] protected float animatedLayoutDuration = 0.6f;
        [SerializeField] private float animatedLayoutSpeedBump = 1f;
        /// <summary>
        /// Defaults for the parameterless Bump(): the total length in seconds and the peak scale.
        /// </summary>
        [SerializeField] private float bumpDuration = 1f;
        [SerializeField] private float bumpScale = 1.5f;

        /// <summary>
        /// The view injector. It also can be used for services injection
        /// </summary>
        [Inject]
        private DiContainer injector = null;

        /// <summary>
        /// Subclasses fill this in their layout-input calculation, and preferredWidth and
        /// preferredHeight read it back.
        /// </summary>
        [SerializeField] protected Vector2 preferredSize;
        [SerializeField] private string token;

        [SerializeField] private bool debugRebuild;

        /// <summary>
        /// These fields cache the tweens, so repeated Bump or Shake calls reuse one sequence
        /// instead of stacking new ones. Each field is set back to null when its sequence is
        /// killed.
        /// </summary>
        private Sequence shake, bump;

        public enum TraversalType
        {
            Preorder,
            PostOrder,
            LevelOrder
        }

        public RectTransform RectTransform => transform as RectTransform;
        public ExpressionView Root => GetComponentInParent<ExpressionView>();
        /// <summary>
        /// This is the node view on the direct parent transform, or null when that parent has none.
        /// </summary>
        public ExpressionNodeView Parent => transform.parent.GetComponent<ExpressionNodeView>();

        public virtual string Token
        {
            get { return token; }
            set { token = value; }
        }

        /// <summary>
        /// A flexible size of -1 tells Unity's layout system that this element gives no flexible
        /// value, so only the min and preferred sizes count.
        /// </summary>
        public virtual float minWidth { get => 0; }
        public virtual float preferredWidth { get => preferredSize.x; }
        public virtual float flexibleWidth { get => -1; }
        public virtual float minHeight { get => 0; }
        public virtual float preferredHeight { get => preferredSize.y; }
        public virtual float flexibleHeight { get => -1; }
        public int layoutPriority { get => 0; }

        /// <summary>
        /// Both members forward to the enclosing ExpressionView, which overrides them with its own
        /// fields, so the forwarding stops there.
        /// </summary>
        public virtual bool AnimatedLayout { get => Root.AnimatedLayout; set => Root.AnimatedLayout = value; }
        public virtual Sequence LayoutAnimation => Root.LayoutAnimation;

        public float AnimatedLayoutSpeedBump { get => animatedLayoutSpeedBump; set => animatedLayoutSpeedBump = value; }

        #region MonoBehaviour

        /// <summary>
        /// In edit mode nothing else triggers a rebuild, so enabling, disabling or changing
        /// children marks the layout dirty here. In play mode these events mark nothing.
        /// </summary>
        protected override void OnEnable()
        {
            if (Application.isEditor && !Application.isPlaying)
            {
                LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
            }
        }

        protected override void OnDisable()
        {
            if (Application.isEditor && !Application.isPlaying)
            {
                LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
            }
        }

        protected virtual void OnTransformChildrenChanged()
        {
            if (Application.isEditor && !Application.isPlaying)
            {
                LayoutRebuilder.MarkLayoutForRebuild(RectTransform);
            }
        }

        #endregion MonoBehaviour

        public abstract void Accept(IExpressionViewVisitor visitor);

        /// <summary>
        /// Lazily yields only direct children, in sibling order, that carry a T component. Children
        /// without one are skipped, and so are inactive children unless includeInactive is true.
        /// IsActive means active and enabled.
        /// </summary>
        public IEnumerable<T> GetChildren<T>(bool includeInactive = false) where T : ExpressionNodeView
        {
            foreach (Transform childTransform in transform)
            {
                if (childTransform.gameObject == null) { continue; }

                T child = childTransform.GetComponent(typeof(T)) as T;

                if (child)
                {
                    if (includeInactive || (!includeInactive && child.IsActive()))
                    {
                        yield return child;
                    }
                }
            }
        }

        public IEnumerable<ExpressionNodeView> GetChildren(bool includeInactive = false)
        {
            return GetChildren<ExpressionNodeView>(includeInactive);
        }

        public ExpressionNodeView AddChild(ExpressionNodeView child)
        {
            return AddChild(child, true);
        }

        /// <summary>
        /// The child is reparented only when it sits elsewhere, so adding an existing child keeps
        /// its sibling position. When worldPositionStays is true, ResetAnchoredPositions is called
        /// after the move.
        /// </summary>
        public virtual ExpressionNodeView AddChild(ExpressionNodeView child, bool worldPositionStays)
        {
            if (child.transform.parent != transform)
            {
                child.transform.SetParent(transform, worldPositionStays);
                if (worldPositionStays) child.RectTransform.ResetAnchoredPositions();
            }

            return child;
        }

        /// <summary>
        /// Returns the sequence of childs based on the traversal type
        /// </summary>
        /// <param name="node"></param>
        /// <param name="type"></param>
        /// <param name="includeInactive"></param>
        /// <returns></returns>
        public IEnumerable<ExpressionNodeView> Traverse(ExpressionNodeView node, TraversalType type = TraversalType.Preorder, bool includeInactive = false)
        {
            // Take a node A with children B and C, where B has child D. Preorder gives A B D C,
            // PostOrder gives D B C A, and LevelOrder gives A B C D. Unless includeInactive is
            // true, an inactive node is skipped together with its whole subtree.
            switch (type)
            {
                case TraversalType.Preorder:
                    yield return node;

                    // Each child's subtree comes from a nested recursive iterator, so the output
                    // is lazy and the nesting grows with tree depth.
                    foreach (ExpressionNodeView child in node.GetChildren(includeInactive))
                    {
                        foreach (ExpressionNodeView sequenceNode in Traverse(child, type, includeInactive))
                        {
                            yield return sequenceNode;
                        }
                    }
                    break;

                case TraversalType.PostOrder:
                    foreach (ExpressionNodeView child in node.GetChildren(includeInactive))
                    {
                        foreach (ExpressionNodeView sequenceNode in Traverse(child, type, includeInactive))
                        {
                            yield return sequenceNode;
                        }
                    }

                    yield return node;
                    break;

                case TraversalType.LevelOrder:
                    // This is breadth-first: the queue holds nodes that have been found but not
                    // yet yielded, so a whole level comes out before the next one.
                    Queue<ExpressionNodeView> queue = new Queue<ExpressionNodeView>();
                    queue.Enqueue(node);

                    while (queue.Count > 0)
                    {
                        ExpressionNodeView next = queue.Dequeue();
                        yield return next;

                        foreach (ExpressionNodeView child in next.GetChildren(includeInactive))
                        {
                            queue.Enqueue(child);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Get the number of nodes in the view hierarchy
        /// </summary>
        /// <param name="includeInactive"></param>
        /// <returns></returns>
        public int GetNodeCount(bool includeInactive = false)
        {
            return GetNodeCount(this, includeInactive, 0);
        }

        /// <summary>
        /// Counts the node itself, then passes the running total through each child's subtree. For
        /// A with children B and C, where B has D, the result is 4. A node with no counted children
        /// gives 1.
        /// </summary>
        private int GetNodeCount(ExpressionNodeView node, bool includeInactive = false, int count = 0)
        {
            count++;

            foreach (ExpressionNodeView child in node.GetChildren(includeInactive))
            {
                count = GetNodeCount(child, includeInactive, count);
            }

            return count;
        }

        /// <summary>
        /// Get the depth in the view hierarchy
        /// </summary>
        /// <param name="includeInactive"></param>
        /// <returns></returns>
        public int GetNodeDepth(bool includeInactive = false)
        {
            return GetNodeDepth(this, includeInactive, 0);
        }

        /// <summary>
        /// Returns the number of edges on the longest path below the node, added to the depth
        /// passed in. Trace for A with children B and C, where B has D: A has children, so depth
        /// becomes 1. B is called with 1 and becomes 2, and D returns 2. C returns 1. The maximum,
        /// 2, is kept. A node with no counted children returns 0.
        /// </summary>
        private int GetNodeDepth(ExpressionNodeView node, bool includeInactive = false, int depth = 0)
        {
            if (node.GetChildren(includeInactive).Count() > 0)
            {
                depth++;
                foreach (ExpressionNodeView child in node.GetChildren(includeInactive))
                {
                    int childDepth = GetNodeDepth(child, includeInactive, depth);
                    if (childDepth > depth)
                    {
                        depth = childDepth;
                    }
                }
            }

            return depth;
        }

        /// <summary>
        /// Puts impersonator in this node's place with the same parent, sibling index and local
        /// scale, then calls ResetAnchoredPositions on it. With includeChildren, every child node,
        /// inactive ones included, moves to the impersonator. This GameObject is then destroyed and
        /// the impersonator is returned, so callers should use the returned node from then on.
        /// </summary>
        public ExpressionNodeView Impersonate(ExpressionNodeView impersonator, bool includeChildren = false)
        {
            impersonator.transform.SetParent(transform.parent);
            impersonator.transform.SetSiblingIndex(transform.GetSiblingIndex());
            impersonator.transform.localScale = transform.localScale;
            impersonator.RectTransform.ResetAnchoredPositions();

            if (includeChildren)
            {
                // ToArray takes a snapshot of the children first, because moving each child
                // changes the child list being enumerated.
                foreach (ExpressionNodeView child in GetChildren(true).ToArray())
                {
                    impersonator.AddChild(child);
                }
            }

            Destroy(gameObject);

            return impersonator;
        }

        public Sequence Bump()
        {
            return Bump(bumpDuration, bumpScale);
        }

        /// <summary>
        /// The first call builds three steps: shrink to 0.7 over 20% of the duration, grow to scale
        /// over 60% with an overshooting ease, then settle to 1 over the last 20%. With the
        /// defaults of 1 and 1.5, that is 0.2 s, 0.6 s and 0.2 s. While the cached sequence exists,
        /// later calls only restart it, so new duration and scale values take effect only after it
        /// has been killed.
        /// </summary>
        public Sequence Bump(float bumpDuration, float scale)
        {
            if (bump != null)
            {
                bump.Restart(true);
            }
            else
            {
                bump = DOTween.Sequence();

                bump.Append(RectTransform.DOScale(0.7f, bumpDuration * 0.2f));
                bump.Append(RectTransform.DOScale(scale, bumpDuration * 0.6f).SetEase(Ease.OutBack));
                bump.Append(RectTransform.DOScale(1f, bumpDuration * 0.2f));
                // SetLink ties the tween's life to the GameObject, so destroying the node kills
                // the tween and OnKill clears the cache.
                bump.SetLink(gameObject);

                bump.OnKill(() =>
                {
                    bump = null;
                });
            }

            return bump;
        }

        public Sequence Shake()
        {
            // A shake that is still running is restarted. A finished or killed shake is replaced
            // by a new sequence.
            if (shake != null && !shake.IsComplete())
            {
                shake.Restart(true);
            }
            else
            {
                shake = DOTween.Sequence();
                // Shakes the anchored position for 0.5 s with strength 10, vibrato 10 and
                // randomness 90, without snapping and with fade-out.
                shake.Append(RectTransform.DOShakeAnchorPos(0.5f, 10f, 10, 90, false, true));
                shake.SetLink(gameObject);

                shake.OnKill(() =>
                {
                    shake = null;
                });
            }

            return shake;
        }

        #region IPointerClickHandler

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Setting selectedObject makes this node the EventSystem's current selection.
            // ExpressionView reads that selection back to know which node was tapped, after the
            // click reaches the root's IPointerClickHandler.
            eventData.selectedObject = gameObject;
            ExecuteEvents.Execute<IPointerClickHandler>(Root.gameObject, eventData, (x,y) => x.OnPointerClick(y as PointerEventData));
        }

        #endregion IPointerClickHandler

        #region ILayoutElement

        /// <summary>
        /// Subclasses must fill preferredSize here, before the layout system reads the preferred
        /// sizes.
        /// </summary>
        public abstract void CalculateLayoutInputHorizontal();

        public abstract void CalculateLayoutInputVertical();

        #endregion ILayoutElement
    }
}

/*
 * Arranges the Dragable children of a container as a chain that follows one anchor element. At
 * rest the elements line up through the anchor along idleDirection, segmentDistance apart, with a
 * sideways wave; while the anchor is dragged or animated, each element trails its neighbour on the
 * anchor's side. Each LateUpdate rebuilds the element list when the child count changes, updates
 * the anchor's heading from its movement, recomputes targets outward from the anchor in both
 * directions, then eases the elements toward them. Public methods place, translate or scale the
 * chain, and each new coroutine replaces any running one of the same kind.
 */
namespace TalreLin.School.Core.Layouts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    using TalreLin.School.Utilities;
    using VALROVIA.Core.Math;

    public class Snake : MonoBehaviour
    {
        #region Parameters

        /// <summary>
        /// Heading of the resting line from lower to higher indices, in container space; it is
        /// normalized before use, so only its direction matters.
        /// </summary>
        public Vector3 idleDirection = Vector3.right;

        public bool idleMotionEnabled = true;
        public float idleWaveAmplitude = 0.15f;
        /// <summary>
        /// Seconds per radian of wave phase: with 0.35, one full cycle takes about 2π × 0.35 ≈ 2.2
        /// s.
        /// </summary>
        public float idleWavePeriod = 0.35f;

        public bool dragEnabled = true;
        /// <summary>
        /// When set, InitializeElements moves each element straight onto its resting target instead
        /// of leaving it where the scene placed it.
        /// </summary>
        public bool startAndForcePositions;
        /// <summary>
        /// Makes the last element, rather than the first, the default anchor when none is set.
        /// </summary>
        public bool startPositionsFromLastElement = false;

        public bool clickToScaleEnabled = false;

        public bool zSyncEnabled = false;

        [Header("Parameters")]
        [SerializeField] private Transform container;
        /// <summary>
        /// Child count seen at the last rebuild; LateUpdate compares it with the current count to
        /// detect added or removed children.
        /// </summary>
        private int childCount;

        /// <summary>
        /// The element the rest of the chain follows; drag start, click-to-scale and SetAnchorIndex
        /// replace it, and anchorIndex must stay its index in elements.
        /// </summary>
        private Dragable anchor;
        private bool dragging;

        private Vector3 lastPosition;
        private Vector3 velocity;

        private float segmentDistanceOld;
        private float segmentDistanceOriginal;
        /// <summary>
        /// Full angle in degrees between the two candidate spots used when the chain folds back at
        /// the anchor; each bisector lies half of it off the backward heading.
        /// </summary>
        private float segmentConstraintAngle;

        private float scaleOriginal;

        private int anchorIndex = -1;
        /// <summary>
        /// Smoothed heading of the anchor's movement; it starts as left and changes only while the
        /// anchor actually moves.
        /// </summary>
        private Vector3 direction = Vector3.left;

        /// <summary>
        /// Lerp factor applied once per frame, so lower values turn the heading more slowly.
        /// </summary>
        public float directionSmoothness = 0.15f;

        private bool scaled;
        private bool animating;

        private List<Dragable> elements = new List<Dragable>();
        /// <summary>
        /// One target per element at the same index; both lists are rebuilt together in
        /// InitializeElements.
        /// </summary>
        private List<Vector3> targets = new List<Vector3>();

        /// <summary>
        /// Spacing between neighbours; the scale methods change it, while segmentDistanceOriginal
        /// keeps the starting value they scale from.
        /// </summary>
        [SerializeField] private float segmentDistance = 1f;

        #endregion

        #region Debug Parameters
        /// <summary>
        /// Setting a do flag in the inspector fires its action once on the next LateUpdate, which
        /// then clears the flag.
        /// </summary>
        [Header("Debug Scale")]
        [SerializeField] private float scaleFactor = 1.5f;

        [SerializeField] private int scaleAnchorIndex = 0;
        [SerializeField] private bool doScale = false;

        [Header("Debug Translation")]
        [SerializeField] private Vector3 translate = new Vector3(3f, 0f, 0f);
        [SerializeField] private int translateIndex = 0;
        [SerializeField] private bool doTranslation = false;
        [SerializeField] private bool doTranslationTo;

        [Header("Debug Translation")]
        [SerializeField] private Vector3 position = new Vector3(0f, 0f, 0f);
        [SerializeField] private int positionIndex = 0;
        [SerializeField] private bool doPosition = false;

        #endregion

        #region Service Methods

        public void Awake()
        {
            // Runs in Awake so the inspector spacing is captured before any later scaling changes
            // segmentDistance.
            InitializeParameters();
        }

        public void Start()
        {
            InitializeElements();
        }

        #region Initialization

        private void InitializeParameters()
        {
            segmentDistanceOriginal = segmentDistance;
            // Element scale that factors are applied to, so a factor of 1.5 gives local scale 1.5.
            scaleOriginal = 1f;

            segmentConstraintAngle = 60f;
        }

        private void InitializeElements()
        {
            // Unsubscribes from the old elements first, so a rebuild never leaves a handler
            // attached twice.
            elements.ForEach(e => RemoveListeners(e));
            elements.Clear();
            targets.Clear();

            // Only direct children carrying a Dragable take part, and their order in the container
            // sets their index in the chain.
            foreach (Transform child in container)
            {
                var element = child.GetComponent<Dragable>();
                if (element)
                {
                    elements.Add(element);
                    targets.Add(Vector3.zero);
                }
            }

            // An anchor that still exists is kept across rebuilds; otherwise the first or last
            // element is chosen, or none when there are no Dragable children.
            if (!anchor)
            {
                anchor =
                    elements.Count > 0 ? elements[startPositionsFromLastElement ? elements.Count - 1 : 0] : null;
            }

            // With no anchor nothing is positioned or subscribed, since every target is computed
            // relative to the anchor.
            if (anchor)
            {
                anchorIndex = elements.IndexOf(anchor);

                for (var i = 0; i < elements.Count; i++)
                {
                    var element = elements[i];
                    targets[i] = GetTargetIdlePosition(i);

                    element.enabled = true;
                    element.transform.localPosition =
                        startAndForcePositions ? targets[i] : element.transform.localPosition;

                    AddListeners(element);
                }
            }

            // Stores the raw child count, including children without a Dragable, because that is
            // what LateUpdate compares.
            childCount = container.childCount;
        }

        private void CleanElements()
        {
            // Unity's overloaded null check makes destroyed objects compare equal to null, so this
            // drops elements that were destroyed.
            elements.RemoveAll(e => e == null || e.gameObject == null);
        }

        #endregion

        #region Listeners

        private void AddListeners(Touchable e)
        {
            e.m_DraggedStartTch += OnDragStart;
            e.m_DraggedEndTch += OnDragEnd;

            e.m_ClickedUpTch += OnClicked;
        }

        private void RemoveListeners(Touchable e)
        {
            e.m_DraggedStartTch -= OnDragStart;
            e.m_DraggedEndTch -= OnDragEnd;

            e.m_ClickedUpTch -= OnClicked;
        }

        private void OnClicked(Touchable touchable)
        {
            if (clickToScaleEnabled)
            {
                // The clicked element becomes the anchor, and the flag makes the next LateUpdate
                // toggle the scale around it.
                anchor = touchable.GetComponent<Dragable>();
                anchorIndex = elements.IndexOf(anchor);
                scaleAnchorIndex = anchorIndex;
                doScale = true;
            }
        }

        private void OnDragStart(Touchable touchable)
        {
            // A user drag cancels a running translation so the two don't move the anchor at once.
            if (translateCoroutine != null)
            {
                StopCoroutine(translateCoroutine);
            }

            if (dragEnabled)
            {
                dragging = true;
                anchor = touchable.GetComponent<Dragable>();
                anchorIndex = elements.IndexOf(anchor);
            }
        }

        private void OnDragEnd(Touchable touchable)
        {
            dragging = false;
            velocity = idleDirection;
        }

        #endregion

        #region Logic

        private void LateUpdate()
        {
            // Order matters: destroyed elements are removed and the list is rebuilt before targets
            // are indexed, the heading is refreshed before drag targets use the bisectors, and
            // targets are set before positions move toward them.
            CleanElements();

            if (childCount != container.childCount)
            {
                InitializeElements();
            }

            UpdateDirection();
            UpdateElementTargets();
            UpdateElementPositions();

            #region Debug Parameters Scale

            if (doScale)
            {
                doScale = false;

                if (scaleCoroutine != null)
                {
                    StopCoroutine(scaleCoroutine);
                }

                // Alternates between scaleFactor and 1 over one second: with scaleFactor 1.5, the
                // first trigger grows to 1.5 and the next returns to 1.
                scaleCoroutine = StartCoroutine(ScaleAnimation(scaled ? 1f : scaleFactor, 1f, scaleAnchorIndex, Ease.QuadInOut));
                scaled = !scaled;
            }

            #endregion

            #region Debug Parameters Translation
            
            if (doTranslation)
            {
                doTranslation = false;
                Translate(translate, 1f, translateIndex, Ease.Linear);
            }

            if (doTranslationTo)
            {
                doTranslationTo = false;
                TranslateTo(translate, 1f, translateIndex, Ease.Linear);
            }

            if (doPosition)
            {
                doPosition = false;
                SetPosition(position, positionIndex);
            }

            #endregion
        }

        private void UpdateDirection()
        {
            if (anchor)
            {
                velocity = anchor.transform.localPosition - lastPosition;
                lastPosition = anchor.transform.localPosition;

                // Ignores near-zero movement, so a still anchor keeps its last heading instead of
                // normalizing a zero vector.
                if (velocity.magnitude > 0.00001f)
                {
                    // With the default smoothness, each frame moves 15% of the way from the old
                    // heading toward the new one, then renormalizes.
                    direction = Vector3.Lerp(direction, velocity.normalized, directionSmoothness).normalized;
                }
            }
        }

        private Coroutine scaleCoroutine;
        private Coroutine translateCoroutine;

        private void UpdateElementTargets()
        {
            if (elements.Count > 0)
            {
                // Walks from the anchor down to 0, then from the anchor up to the last index, so
                // each element is updated after its neighbour on the anchor's side, which drag
                // targets rely on. Both passes visit the anchor.
                UpdateElementTargets(anchorIndex, 0);
                UpdateElementTargets(anchorIndex, elements.Count - 1);
            }
        }

        private void UpdateElementTargets(int from, int to)
        {
            // Visits e + 1 indices starting at from and stepping toward to: with anchorIndex 2 and
            // five elements, the first call visits 2, 1, 0 and the second visits 2, 3, 4.
            var i = Mathf.Max(from, 0);
            var e = Mathf.Abs(i - Math.Min(to, targets.Count));

            for (var t = 0; t <= e; t++)
            {
                if (!dragging)
                {
                    var idleTarget = GetTargetIdlePosition(i);

                    if (idleMotionEnabled)
                    {
                        var d = Vector3.zero;
                        if (!zSyncEnabled)
                        {
                            d = idleDirection;
                            d.z = 0;
                        }

                        // Unit vector perpendicular to idleDirection in the XY plane; for
                        // idleDirection right it is (0, -1, 0), so the wave moves elements up and
                        // down.
                        var n = Vector3.Cross(idleDirection, Vector3.forward).normalized;

                        // The phase offset elements.Count - i puts each element one radian from
                        // its neighbour, so the wave travels along the chain instead of moving
                        // every element together.
                        idleTarget += n * idleWaveAmplitude * Mathf.Sin((Time.timeSinceLevelLoad / idleWavePeriod) + elements.Count - i);
                    }

                    if (i < 0 || i > targets.Count - 1)
                    {
                        throw new Exception("Out of Range from=" + from + " to=" + to + " i=" + i +
                                            " targets.Count=" + targets.Count);
                    }
                    else
                    {
                        targets[i] = idleTarget;
                    }
                }
                else
                {
                    // While dragging or translating, each element follows its already-updated
                    // neighbour instead of holding a fixed resting spot.
                    targets[i] = GetTargetDragPosition(i);
                }

                i = from < to ? i + 1 : i - 1;
            }
        }

        private void UpdateElementPositions()
        {
            var i = 0;

            foreach (var element in elements)
            {
                var elementPosition = element.transform.localPosition;
                var target = targets[i];
                var distance = Math.Abs(anchorIndex - i);

                // While dragging, each frame blends a fixed 0.5 toward the target; otherwise the
                // factor comes from the element's index distance to the anchor.
                elementPosition.x = Mathf.SmoothStep(elementPosition.x, target.x, dragging ? 0.5f : Mathf.Clamp(0.2f - Mathf.Sqrt(distance * 0.001f), 0.2f, 0.1f));
                elementPosition.y = Mathf.SmoothStep(elementPosition.y, target.y, dragging ? 0.5f : Mathf.Clamp(0.2f - Mathf.Sqrt(distance * 0.001f), 0.2f, 0.1f));

                if (!zSyncEnabled)
                {
                    // Without z sync, depth jumps straight to the target instead of being eased.
                    elementPosition.z = target.z;
                }
                else
                {
                    elementPosition.z = Mathf.SmoothStep(elementPosition.z, target.z, dragging ? 0.5f : Mathf.Clamp(0.2f - Mathf.Sqrt(distance * 0.001f), 0.2f, 0.1f));
                }

                element.transform.localPosition = elementPosition;

                i++;
            }
        }

        /// <summary>
        /// Snaps each element onto its target in one step, keeping its current depth when z sync is
        /// off; SetPosition relies on this.
        /// </summary>
        private void SetElementPositions()
        {
            var i = 0;

            foreach (var element in elements)
            {
                var target = targets[i];

                if (!zSyncEnabled)
                {
                    target.z = element.transform.localPosition.z;
                }

                element.transform.localPosition = target;

                i++;
            }
        }

        /// <summary>
        /// Takes a world-space position, converts it to container space, places the anchor there
        /// and snaps the whole chain to its new targets at once instead of easing it.
        /// </summary>
        public void SetPosition(Vector3 position, int anchorIndex = -1)
        {
            if (anchorIndex != -1)
            {
                SetAnchorIndex(anchorIndex);
            }

            if (!zSyncEnabled)
            {
                // Keeps the anchor's current world depth, so only X and Y change.
                position.z = anchor.transform.position.z;
            }

            position = container.transform.InverseTransformPoint(position);
            anchor.transform.localPosition = position;

            UpdateElementTargets();
            SetElementPositions();
        }

        public void Translate(Vector3 translation, float duration, int anchorIndex = -1, Ease ease = Ease.Linear)
        {
            if (translateCoroutine != null)
            {
                StopCoroutine(translateCoroutine);
            }

            translateCoroutine = StartCoroutine(TranslateAnimation(translation, duration, anchorIndex, ease));
        }

        public void TranslateTo(Vector3 position, float duration, int anchorIndex = -1, Ease ease = Ease.Linear)
        {
            // An anchor index of -1 means the current anchor.
            var a = elements[anchorIndex == -1 ? this.anchorIndex : anchorIndex];
            var target = position - a.transform.position;
            // Expresses the world offset from the anchor to the goal in the anchor's own local
            // axes before the translation adds it to the anchor's localPosition.
            target = a.transform.InverseTransformDirection(target);
            Translate(target, duration, anchorIndex, ease);
        }

        private IEnumerator TranslateAnimation(Vector3 translation, float duration, int anchorIndex = -1, Ease ease = Ease.Linear)
        {
            animating = true;
            // Setting dragging makes UpdateElementTargets use follow targets, so the chain trails
            // the anchor while it moves.
            dragging = true;

            if (anchorIndex != -1)
            {
                SetAnchorIndex(anchorIndex);
            }

            var elapsed = 0f;

            var origin = anchor.transform.localPosition;
            var target = origin + translation;

            var newTranslatePosition = Vector3.zero;

            while (elapsed < duration)
            {
                // Clamping to duration makes the last frame land exactly on the target and ends
                // the loop.
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0f, duration);
                var newX = target.x - origin.x;
                newTranslatePosition.x = Interpolation.Interpolate(origin.x, origin.x + newX, elapsed,
                    duration, ease);

                var newY = target.y - origin.y;
                newTranslatePosition.y = Interpolation.Interpolate(origin.y, origin.y + newY, elapsed,
                    duration, ease);

                if (zSyncEnabled)
                {
                    var newZ = target.z - origin.z;
                    newTranslatePosition.z = Interpolation.Interpolate(origin.z, origin.z + newZ,
                        elapsed, duration, ease);
                }
                else
                {
                    // Without z sync, the anchor keeps its current depth.
                    newTranslatePosition.z = anchor.transform.localPosition.z;
                }

                anchor.transform.localPosition = newTranslatePosition;
                
                yield return null;
            }

            // Both flags are cleared only when the animation runs to its end; a coroutine stopped
            // midway leaves them as they were.
            dragging = false;
            animating = false;
        }

        public void Scale(float scale, float duration, int anchorIndex = -1, Ease ease = Ease.Linear, bool segmentDistanceScaling = true)
        {
            if (scaleCoroutine != null)
            {
                StopCoroutine(scaleCoroutine);
            }

            scaleCoroutine = StartCoroutine(ScaleAnimation(scale, duration, anchorIndex, ease, segmentDistanceScaling));
        }

        private IEnumerator ScaleAnimation(float scale, float duration, int anchorIndex = -1, Ease ease = Ease.Linear, bool segmentDistanceScaling = true)
        {
            animating = true;

            if (anchorIndex != -1)
            {
                SetAnchorIndex(anchorIndex);
            }

            // Spacing and element scale are set relative to their starting values, so repeated
            // calls with 1.5 stay at 1.5 instead of compounding.
            var distOrigin = segmentDistance;
            var distTarget = segmentDistanceOriginal * scale;

            var scaleOrigin = anchor.transform.localScale.x;
            var scaleTarget = scaleOriginal * scale;

            var elapsed = 0f;
            var d = 0f;
            var i = 0;
            foreach (var element in elements)
            {
                // Uses the anchorIndex argument, so elements farther from it in index take longer:
                // with duration 1, the element 3 steps away scales over 1.3 s.
                d = Math.Abs(anchorIndex - i);
                // Stops earlier scale animations so two of them don't fight over the transform;
                // this also stops every other coroutine on that element.
                element.StopAllCoroutines();
                if (segmentDistanceScaling)
                {
                    element.StartCoroutine(AnimationUtils.Scale(element.transform, scaleOrigin, scaleTarget, duration + (d * 0.1f), ease, ease, ease));
                }
                else
                {
                    element.StartCoroutine(AnimationUtils.Scale(element.transform, scaleOrigin, scaleTarget, duration, ease, ease, ease));
                }
                i++;
            }
            // Without segment scaling, only the element sizes animate and segmentDistance stays
            // unchanged.
            if (segmentDistanceScaling)
            {
                while (elapsed < duration)
                {
                    elapsed = Mathf.Clamp(elapsed += Time.deltaTime, 0f, duration);

                    var newDistance = distTarget - distOrigin;

                    segmentDistance = Interpolation.Interpolate(distOrigin, distOrigin + newDistance, elapsed,
                        duration, ease);

                    yield return null;
                }
            }

            animating = false;
        }

        /// <summary>
        /// Applies the scale at once: spacing becomes segmentDistanceOriginal × scale, every
        /// element's local scale becomes scale on all three axes, and running element coroutines
        /// are cancelled.
        /// </summary>
        public void Scale(float scale)
        {
            // Passes the current index back through SetAnchorIndex, which clamps it into range and
            // refreshes anchor from elements.
            if (anchorIndex != -1)
            {
                SetAnchorIndex(anchorIndex);
            }

            segmentDistance = segmentDistanceOriginal * scale;
            var scaleTarget = scaleOriginal * scale;

            foreach (var element in elements)
            {
                element.StopAllCoroutines();
                element.transform.localScale = new Vector3(scaleTarget, scaleTarget, scaleTarget);
            }
        }

        /// <summary>
        /// Resting spot for element i on a straight line through the anchor: with anchorIndex 2,
        /// segmentDistance 1, idleDirection right and the anchor at the origin, element 0 goes to
        /// (-2, 0, 0) and element 4 to (2, 0, 0). Without z sync the result has z 0.
        /// </summary>
        public Vector3 GetTargetIdlePosition(int i)
        {
            var target = Vector3.zero;

            var anchorPosition = anchor.transform.localPosition;
            var d = idleDirection.normalized;

            if (!zSyncEnabled)
            {
                anchorPosition.z = 0;
                d.z = 0;
            }

            if (i < anchorIndex)
            {
                target = anchorPosition - d * segmentDistance * (anchorIndex - i);
            }
            else if (i == anchorIndex)
            {
                target = anchorPosition;
            }
            else
            {
                target = anchorPosition + d * segmentDistance * (i - anchorIndex);
            }

            return target;
        }

        public Vector3 GetTargetDragPosition(int i)
        {
            // A neighbour past either end is null and its position defaults to zero; only the
            // neighbour on the anchor's side feeds the normal follow target.
            var previousElement = i == 0 ? null : elements[i - 1];
            var element = elements[i];
            var nextElement = i == elements.Count - 1 ? null : elements[i + 1];

            var target = Vector3.zero;

            var elementPosition = element.transform.localPosition;
            var nextPosition = nextElement ? nextElement.transform.localPosition : Vector3.zero;
            var previousPosition = previousElement ? previousElement.transform.localPosition : Vector3.zero;

            if (!zSyncEnabled)
            {
                elementPosition.z = 0;
                nextPosition.z = 0;
                previousPosition.z = 0;
            }

            if (i < anchorIndex)
            {
                // Special case for the element just before an anchor that is at neither end, used
                // when the element just after the anchor is within segmentDistance of this one in
                // world space, meaning the chain has folded back on itself at the anchor.
                if (i == anchorIndex - 1 && 
                    i + 2 < elements.Count &&
                    !IsAnchorFirst && !IsAnchorLast && 
                    GetDistance(elements[i + 2].transform, element.transform) <= segmentDistance)
                {
                    Vector3 positiont2 = element.transform.localPosition;
                    Vector3 positiont1 = elements[i + 2].transform.localPosition;
                    // Two candidate spots one segment from the anchor, rotated half of
                    // segmentConstraintAngle (30° by default) to either side of the direction
                    // opposite the anchor's heading.
                    Vector3 positionc0 = anchor.transform.localPosition + this.NegativeBisectorVector * segmentDistance;
                    Vector3 positionc1 = anchor.transform.localPosition + this.PositiveBisectorVector * segmentDistance;

                    if (!zSyncEnabled)
                    {
                        positionc0.z = 0;
                        positionc1.z = 0;
                        positiont1.z = 0;
                        positiont2.z = 0;
                    }

                    float d0 = Vector3.Distance(positionc0, positiont2);
                    float d1 = Vector3.Distance(positionc1, positiont2);
                    float d2 = Vector3.Distance(positionc0, positiont1);
                    float d3 = Vector3.Distance(positionc1, positiont1);

                    // c0 and c1 are this element's nearer and farther candidates; c2 and c3 are
                    // the same pair for the element on the anchor's other side.
                    Vector3 c0 = d0 < d1 ? positionc0 : positionc1;
                    Vector3 c1 = d0 < d1 ? positionc1 : positionc0;
                    Vector3 c2 = d2 < d3 ? positionc0 : positionc1;
                    Vector3 c3 = d2 < d3 ? positionc1 : positionc0;

                    Vector3 tc = c0;

                    // When both elements prefer the same spot, this one takes its farther spot
                    // only if the other element is closer to its own second choice than this one
                    // is to its second choice.
                    if (c0 == c2)
                    {
                        if (Vector3.Distance(positiont1, c3) < Vector3.Distance(positiont2, c1))
                            tc = c1;
                        else
                            tc = c0;
                    }

                    target = tc;
                }
                else
                {
                    // Normal case: one segment from the next element, along the line from it to
                    // this element's current position, so spacing holds while the chain bends.
                    var deltaPos = (elementPosition - nextPosition).normalized;
                    var direction = deltaPos * segmentDistance;

                    target = nextElement.transform.localPosition + direction;
                }
            }
            else if (i == anchorIndex)
            {
                // The anchor is moved by dragging or by the position and translation methods, so
                // its target is simply where it already is.
                target = element.transform.localPosition;
            }
            else
            {
                // Mirrors the case below the anchor for the element just after it, checking
                // against the element just before the anchor.
                if (i == anchorIndex + 1 && 
                    i - 2 >= 0 && 
                    !IsAnchorFirst && !IsAnchorLast && 
                    GetDistance(elements[i - 2].transform, element.transform) <= segmentDistance)
                {
                    Vector3 positiont2 = element.transform.localPosition;
                    Vector3 positiont1 = elements[i - 2].transform.localPosition;
                    Vector3 positionc0 = anchor.transform.localPosition + this.NegativeBisectorVector * segmentDistance;
                    Vector3 positionc1 = anchor.transform.localPosition + this.PositiveBisectorVector * segmentDistance;

                    if (!zSyncEnabled)
                    {
                        positionc0.z = 0;
                        positionc1.z = 0;
                        positiont1.z = 0;
                        positiont2.z = 0;
                    }

                    float d0 = Vector3.Distance(positionc0, positiont2);
                    float d1 = Vector3.Distance(positionc1, positiont2);
                    float d2 = Vector3.Distance(positionc0, positiont1);
                    float d3 = Vector3.Distance(positionc1, positiont1);

                    Vector3 c0 = d0 < d1 ? positionc0 : positionc1;
                    Vector3 c1 = d0 < d1 ? positionc1 : positionc0;
                    Vector3 c2 = d2 < d3 ? positionc0 : positionc1;
                    Vector3 c3 = d2 < d3 ? positionc1 : positionc0;

                    Vector3 tc = c0;

                    if (c0 == c2)
                    {
                        if (Vector3.Distance(positiont1, c3) < Vector3.Distance(positiont2, c1))
                            tc = c1;
                        else
                            tc = c0;
                    }

                    target = tc;
                }
                else
                {
                    // Same follow rule as below the anchor, with the previous element as the
                    // neighbour on the anchor's side.
                    var deltaPos = (elementPosition - previousPosition).normalized;
                    var direction = deltaPos * segmentDistance;

                    target = previousElement.transform.localPosition + direction;
                }
            }

            return target;
        }

        #endregion

        #endregion

        #region Properties

        public bool Dragging => dragging;
        public bool Scaled => scaled;

        public float AnchorScale => anchor ? anchor.transform.localScale.x : 0f;

        public Vector3 Direction => direction;

        public Vector3 Velocity => velocity;

        public void SetAnchorIndex(int index)
        {
            // Clamps into range, so a negative index selects the first element and one past the
            // end selects the last.
            index = Mathf.Clamp(index, 0, elements.Count - 1);
            anchorIndex = index;
            anchor = elements[index];
        }

        public Transform Container => container;

        public float SegmentDistance => segmentDistance;

        #endregion

        /// <summary>
        /// The anchor's backward heading rotated around Z by half the constraint angle; the
        /// negative version rotates the same amount the other way.
        /// </summary>
        private Vector3 PositiveBisectorVector => Quaternion.AngleAxis(segmentConstraintAngle * .5f, Vector3.forward) * -direction;

        private Vector3 NegativeBisectorVector => Quaternion.AngleAxis(-segmentConstraintAngle * .5f, Vector3.forward) * -direction;

        private float GetDistance(Transform e1, Transform e2)
        {
            return Vector3.Distance(e1.transform.position, e2.transform.position);
        }

        private bool IsAnchorFirst => IsFirst(anchorIndex);
        private bool IsAnchorLast => IsLast(anchorIndex);

        public bool Animating => animating;

        private bool IsFirst(int index)
        {
            return index == 0;
        }
        private bool IsLast(int index)
        {
            return index == elements.Count - 1;
        }

        /// <summary>
        /// Editor view: the heading line from the anchor, a sphere at each target converted to
        /// world space, and the two bisector lines.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (anchor)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(anchor.transform.position, anchor.transform.position + this.direction * segmentDistance);

                foreach (var t in targets)
                {
                    Gizmos.DrawSphere(container.TransformPoint(t), 0.25f);
                }

                Gizmos.DrawLine(anchor.transform.position, anchor.transform.position + this.PositiveBisectorVector * segmentDistance);
                Gizmos.DrawLine(anchor.transform.position, anchor.transform.position + this.NegativeBisectorVector * segmentDistance);
            }
        }
    }
}

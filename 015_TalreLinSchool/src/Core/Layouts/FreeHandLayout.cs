/*
 * Arranges the Dragable children of this object at local target points scaled by segmentDistance,
 * and eases them toward those points each frame. The targets come from targetVectors, which fall
 * back to a ten-point pattern in three rows when empty and are jittered once by
 * targetVectorVariation, or they are copied from another layout. Every frame, Update rescans the
 * children when their count changes, rescales targetPositions and then lerps element i toward
 * target i. So targetPositions needs at least as many entries as there are elements. A drag start
 * marks that element as ZSyncDisabledElement: it stays still while dragging, then settles in x and
 * y with its own z until it is close enough, which clears the mark.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.School.Core.Layouts
{
    public class FreeHandLayout : MonoBehaviour
    {
        [SerializeField] private float segmentDistance = 1.0f;
        public float SegmentDistance { get { return segmentDistance; } set { segmentDistance = value; } }
        [SerializeField] private bool gizmosEnabled = true;
        /// <summary>
        /// This is a distance in x and y only. Once the released element is closer than this to its
        /// target, the z lock is cleared and the normal full lerp resumes.
        /// </summary>
        [SerializeField] private float ZSyncRenableDistance = 0.1f;
        [SerializeField] private List<Vector3> targetVectors = new List<Vector3>();

        public List<Vector3> TargetVectors { get { return targetVectors; } }

        /// <summary>
        /// Holds the child count from the last rescan. It starts at 0, so the first Update with any
        /// children rescans them.
        /// </summary>
        private int childCount = 0;
        private List<Dragable> elements = new List<Dragable>();
        /// <summary>
        /// Holds targetVectors multiplied by segmentDistance, in this transform's local space, with
        /// one entry per target vector.
        /// </summary>
        private readonly List<Vector3> targetPositions = new List<Vector3>();

        [SerializeField] private bool forcePositionAtStart = false;
        /// <summary>
        /// Sets the per-axis half-range of the random offset that InitializeTargets adds to each
        /// target vector.
        /// </summary>
        [SerializeField] private Vector3 targetVectorVariation;

        private bool initialized = false;
        public Dragable ZSyncDisabledElement { get; set; }
        public Dragable Ignore { get; set; }

        private bool dragging = false;

        private void Awake()
        {
            // Either init method sets initialized. That keeps Awake from overwriting targets
            // copied in earlier by InitializeTargetsFromSource.
            if (!initialized)
                InitializeTargets();
        }

        private void Start()
        {
            InitializeElementsFromChildren();
        }

        public void InitializeTargets()
        {
            if (targetVectors.Count == 0)
                targetVectors = new List<Vector3>
                {
                    new Vector3(-1, 1, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0),
                    new Vector3(-1.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(1.5f, 0, 0),
                    new Vector3(-1, -1, 0), new Vector3(0, -1, 0), new Vector3(1, -1, 0)
                };

            // The jitter is written back into targetVectors, so each call adds to earlier offsets.
            // For example, a variation of (0.2, 0, 0) turns (1, 1, 0) into an x anywhere from 0.8
            // to 1.2.
            for (int i = 0; i < targetVectors.Count; ++i)
            {
                var random = targetVectors[i];
                random.Set(random.x + Random.Range(-targetVectorVariation.x, targetVectorVariation.x),
                    random.y + Random.Range(-targetVectorVariation.y, targetVectorVariation.y),
                    random.z + Random.Range(-targetVectorVariation.z, targetVectorVariation.z));
                targetVectors[i] = random;
            }

            // These unscaled copies give targetPositions the right length, because
            // UpdateTargetPositions assigns by index and does not add.
            targetPositions.Clear();
            foreach (var target in targetVectors)
                targetPositions.Add(target);

            initialized = true;
        }

        public void InitializeTargetsFromSource(FreeHandLayout source)
        {
            targetVectors.Clear();
            targetPositions.Clear();
            // The source's vectors are copied as they are, already jittered, and no new variation
            // is applied. Both layouts therefore share one pattern.
            source.TargetVectors.ForEach(t => targetVectors.Add(t));
            source.TargetVectors.ForEach(t => targetPositions.Add(t));
            initialized = true;
        }

        private void InitializeElementsFromChildren()
        {
            // The scaled positions must exist before the children are snapped onto them below.
            if (forcePositionAtStart)
                UpdateTargetPositions();

            elements = GetComponentsInChildren<Dragable>().ToList();
            var i = 0;
            foreach (var c in elements)
            {
                // These subscriptions are replaced by SetElementsFromChildren on the first Update,
                // which unsubscribes before subscribing again.
                c.m_DraggedStartTch += OnDragStart;
                c.m_DraggedEndTch += OnDragEnd;

                if (forcePositionAtStart)
                    c.transform.localPosition = targetPositions[i];

                ++i;
            }
        }

        private void Update()
        {
            UpdateElements();
            UpdateTargetPositions();
            UpdateElementPositions();
        }

        public void UpdateElements()
        {
            // Only a change in the number of direct children triggers a rescan of the Dragable
            // components.
            if (childCount != transform.childCount)
            {
                SetElementsFromChildren();
                childCount = transform.childCount;
            }
        }

        public void UpdateTargetPositions()
        {
            // For example, with segmentDistance 2, the vector (-1.5, 0, 0) becomes the local
            // position (-3, 0, 0).
            for (var i = 0; i < targetVectors.Count; ++i)
                targetPositions[i] = targetVectors[i] * segmentDistance;
        }

        public void UpdateElementPositions()
        {
            var i = 0;
            foreach (var e in elements)
            {
                // Ignore is skipped but still uses up its index, so the elements after it keep
                // their own targets.
                if (e != Ignore)
                    if (e != ZSyncDisabledElement)
                        e.transform.position = Vector3.Lerp(e.transform.position, transform.TransformPoint(targetPositions[i]), 0.2f);
                    else if (!dragging)
                    {
                        var p = transform.TransformPoint(targetPositions[i]);
                        // Keeping the element's current z makes it slide back in x and y without
                        // snapping in depth.
                        p.z = e.transform.position.z;

                        e.transform.position = Vector3.Lerp(e.transform.position, p, 0.2f);

                        if (Vector2.Distance(e.transform.position, p) < ZSyncRenableDistance)
                            ZSyncDisabledElement = null;
                    }

                ++i;
            }
        }

        /// <summary>
        /// The parameter shadows the field and is stored as the new spacing. The elements are then
        /// placed on their targets at once, with no lerp, and destroyed ones are skipped.
        /// </summary>
        public void ForceElementPositions(float segmentDistance)
        {
            this.segmentDistance = segmentDistance;
            UpdateTargetPositions();

            var i = 0;
            foreach (var e in elements)
            {
                if (e)
                    e.transform.position = transform.TransformPoint(targetPositions[i]);
                ++i;
            }
        }

        private void SetElementsFromChildren()
        {
            // Removing the handlers from the old list before subscribing the new one leaves each
            // element with exactly one pair of handlers.
            foreach (var c in elements)
            {
                var dragable = (Touchable)c;
                dragable.m_DraggedStartTch -= OnDragStart;
                dragable.m_DraggedEndTch -= OnDragEnd;
            }

            elements = GetComponentsInChildren<Dragable>().ToList();
            var i = 0;
            foreach (var c in elements)
            {
                var dragable = (Touchable)c;
                dragable.m_DraggedStartTch += OnDragStart;
                dragable.m_DraggedEndTch += OnDragEnd;
                ++i;
            }
        }

        private void OnDragStart(Touchable obj)
        {
            dragging = true;
            ZSyncDisabledElement = obj.GetComponent<Dragable>();
        }

        /// <summary>
        /// Ending a drag does not clear ZSyncDisabledElement. UpdateElementPositions clears it once
        /// the element has settled near its target.
        /// </summary>
        private void OnDragEnd(Touchable obj)
        {
            dragging = false;
        }

        private void OnDrawGizmos()
        {
            // Draws a sphere of radius 0.15 at each world-space target, and nothing while
            // targetPositions is empty.
            if (gizmosEnabled)
                foreach (var p in targetPositions)
                    Gizmos.DrawSphere(transform.TransformPoint(p), 0.15f);
        }
    }
}

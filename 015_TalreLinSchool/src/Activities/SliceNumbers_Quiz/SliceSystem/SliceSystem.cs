/*
 * Turns a drag gesture into slices. While MultiTouchMgr reports a drag, pointer samples are kept
 * as a short world-space trail, and each eligible sliceable's polygon edges are tested against the
 * trail's segments. Two or more crossings create a Slice from the first two in time order. Update
 * first generates slices and then begins new ones with the sliceable's TestSlice verdict; other
 * systems read their Just* flags, and LateUpdate drops ended slices and snapshots the flags.
 * Slices of a removed sliceable are dropped at once.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

#pragma warning disable 0618

namespace TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem
{
    public class SliceSystem : EntitySystem
    {
        /// <summary>
        /// Seconds between trail samples. The frame timer only fires once it reaches zero, so at 60
        /// fps an interval of 0.01 samples every frame.
        /// </summary>
        [SerializeField]
        private float mouseRecordInterval = 0.01f;
        [SerializeField]
        private float mousePositionLifeTime = 0.5f;
        [SerializeField]
        private int maxMousePositions = 15;
        /// <summary>
        /// World distance by which each crossing point is pushed away from the other, so the slice
        /// reaches past the collider outline.
        /// </summary>
        [SerializeField]
        private float sliceIntersectionEpsilon = 0.5f;
        [SerializeField]
        private int maxSlices = 3;
        [Header("Parameters")]
        [SerializeField]
        private LayerMask sliceableLayer;
        [SerializeField]
        private bool drawMousePositionsGizmos = true;
        [SerializeField]
        private bool drawPotentialSlicesGizmos = true;

        [Inject]
        private MultiTouchMgr touchMgr;

        private List<Slice> slices = new List<Slice>();

        [Enject(true)]
        private EntityModel<Sliceable> sliceables;

        private List<MousePosition> mousePositions = new List<MousePosition>();

        private float mouseRecordTimer;
        private List<SliceIntersection> sliceIntersections = new List<SliceIntersection>();
        private List<Vector2> intersections = new List<Vector2>();

        private struct MousePosition
        {
            public Vector3 position;
            public float time;

            public MousePosition(Vector3 position, float time)
            {
                this.position = position;
                this.time = time;
            }
        }

        private struct SliceIntersection
        {
            public float time;
            public Vector2 intersection;
            public MousePosition older;
            public MousePosition newer;
            public SliceIntersection(Vector2 intersection, float time, MousePosition older, MousePosition newer)
            {
                this.time = time;
                this.intersection = intersection;
                this.older = older;
                this.newer = newer;
            }

            /// <summary>
            /// True when this crossing lies farther from its segment's older point than the other
            /// crossing lies from its own older point.
            /// </summary>
            public bool ClosestToNewer(SliceIntersection sliceIntersection)
            {
                return Vector2.Distance(older.position, intersection) >
                    Vector2.Distance(sliceIntersection.older.position, sliceIntersection.intersection);
            }

        }


        public List<Slice> Slices { get => slices; }

        public override void Start()
        {
            base.Start();
            sliceables.OnEntityAdded += OnSliceableAdded;
            sliceables.OnEntityRemoved += OnSliceableRemoved;
        }

        public void Update()
        {
            GenerateSlices();
            ApplySlices();
        }

        private void ApplySlices()
        {
            foreach (Slice slice in slices)
            {
                // Begun stays true after Begin, so TestSlice runs only once per slice, on the
                // frame the slice was created.
                if (!slice.Begun)
                    slice.Begin(slice.sliceable.TestSlice(slice.enterPosition, slice.exitPosition));
            }
        }

        public void LateUpdate()
        {
            CleanSlices();
            // The snapshots run after cleanup, so only surviving slices have their Just* edges
            // cleared for the next frame.
            slices.ForEach(s => s.Update());
        }

        private void GenerateSlices()
        {
            if(touchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
            {
                Vector3 pos = touchMgr.MousePosition();

                mouseRecordTimer -= Time.deltaTime;

                if (mouseRecordTimer <= 0)
                {
                    //Add mouse position
                    mousePositions.Add(new MousePosition(Camera.main.ScreenToWorldPoint(pos), Time.time));
                    mouseRecordTimer = mouseRecordInterval;

                    //Clean last old position
                    if(mousePositions.Count > maxMousePositions)
                    mousePositions.RemoveAt(0);
                }

                

                // At most one expired sample is removed per frame, so a stale trail shrinks
                // gradually.
                if (mousePositions.Count > 0 && Time.time - mousePositions[0].time > mousePositionLifeTime)
                    mousePositions.RemoveAt(0);

                

                // At least three samples, that is two segments, are needed before testing.
                if (mousePositions.Count > 2)
                {
                    foreach (Sliceable sliceable in sliceables)
                    {
                        // Skips sliceables that have no renderer, have interaction off, are at
                        // their slice limit or are inactive in the hierarchy.
                        if (sliceable.SpriteRenderer && sliceable.InteractionEnabled && PotentialSliceCount(sliceable) < maxSlices && sliceable.SpriteRenderer.gameObject.activeInHierarchy)
                        {
                            
                            intersections.Clear();
                            ComputeIntersectingPoints(sliceable.PolygonCollider2D, mousePositions, intersections);

                            if(intersections.Count >= 2)
                            {
                                Vector2 intersectionDelta = intersections[0] - intersections[1];
                                intersectionDelta.Normalize();
                                // Pushes each point away from the other: (2,0) and (0,0) with
                                // epsilon 0.5 become (2.5,0) and (-0.5,0).
                                intersections[0] += intersectionDelta * sliceIntersectionEpsilon;
                                intersections[1] -= intersectionDelta * sliceIntersectionEpsilon;
                                // Only the two earliest crossings are used, and enter is the
                                // earlier one.
                                slices.Add(new Slice(sliceable, intersections[0], intersections[1]));
                                
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside a drag the trail is cleared, so the next drag starts fresh.
                mousePositions.Clear();
            }
        }

        private void CleanSlices()
        {
            slices.RemoveAll(ps => ps.Ended);
        }

        private void OnSliceableAdded( Sliceable entity)
        {
            // This only logs a message; the sliceable stays in the model and can still be sliced.
            if((int)sliceableLayer != entity.gameObject.layer)
                Debug.Log("Sliceable must have layer " + LayerMask.LayerToName(sliceableLayer.value));
        }

        private void OnSliceableRemoved(Sliceable entity)
        {
            // Drops slices that still reference the removed sliceable, so later frames don't call
            // into it.
            slices.RemoveAll(ps => ps.sliceable == entity);
        }

        private void ComputeIntersectingPoints(PolygonCollider2D collider, List<MousePosition> points, List<Vector2> result)
        {
            sliceIntersections.Clear();
            result.Clear();

            // Max Index will be the last position of the array that has made the intersection
            // Only the one last position the first ones will be deleted and the rest will wait to be evaluated
            int maxIndex = -1; 

            // Each consecutive sample pair forms one segment; the newest sample only ends a
            // segment.
            for (int i = 0; i < points.Count - 1; i++)
            {
                

                MousePosition p1 = points[i];
                MousePosition p2 = points[i + 1];
                Vector2 q1 = p1.position, q2 = p2.position;

                Vector2 intersection = new Vector2();
                

                // Consecutive point pairs are tested, including the edge from the last point back
                // to the first.
                for (int j = 0; j < collider.points.Length; j++)
                {
                    Vector2 c1 = collider.points[j];
                    Vector2 c2 = collider.points[(j + 1) % collider.points.Length];

                    // Collider points are local, so both ends are moved to world space to match
                    // the trail. Only x and y take part in the test.
                    c1 = collider.transform.TransformPoint(c1);
                    c2 = collider.transform.TransformPoint(c2);

                    if (VALROVIA.Core.Math.GeometryUtil.IntersectSegmentSegment(ref intersection, c1, c2, q1, q2)) {
                        // The crossing time is the mean of the two sample times, so every crossing
                        // on the same segment shares it.
                        sliceIntersections.Add(new SliceIntersection(intersection, (p1.time + p2.time) * 0.5f, p1, p2));
                        maxIndex = maxIndex < i ? i : maxIndex;
                    }
                }
            }

            // When the first two crossings share a segment, they are swapped so the one nearer the
            // segment's older point comes first; LINQ OrderBy is stable and keeps that order.
            // Later ties keep collider edge order.
            if(sliceIntersections.Count >= 2 && sliceIntersections[0].time == sliceIntersections[1].time)
            {
                if (sliceIntersections[0].ClosestToNewer(sliceIntersections[1])) {
                    SliceIntersection temp = sliceIntersections[0];
                    sliceIntersections[0] = sliceIntersections[1];
                    sliceIntersections[1] = temp;
                }
            }

            // Reassigns the field to the sorted copy, so crossings are now in stroke order,
            // earliest first.
            sliceIntersections = sliceIntersections
                .OrderBy(e => e.time)
                .ToList();
            
            // After this, the samples before the last crossing segment are cut from the trail, so
            // earlier crossings aren't counted again: maxIndex 5 removes samples 0 to 4, and
            // sample 5 becomes the first.
            sliceIntersections.ForEach(si => result.Add(si.intersection) );

            // Once returned the intersecting points, we can say that the previous position are useless
            if (maxIndex != -1 && result.Count >= 2)
                points.RemoveRange(0, maxIndex);
        }

        private bool HasPotentialSlice(Sliceable sliceable)
        {
            return slices.FindAll(ps => ps.sliceable == sliceable).Count > 0;
        }

        private int PotentialSliceCount(Sliceable sliceable)
        {
            return slices.FindAll(ps => ps.sliceable == sliceable).Count;
        }

        /// <summary>
        /// Editor gizmos: trail samples in blue, slice enter points in green and exit points in
        /// red.
        /// </summary>
        public void OnDrawGizmos()
        {
            if(drawMousePositionsGizmos)
                foreach (var item in mousePositions)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawSphere(item.position, 0.1f);
                }
            if(drawPotentialSlicesGizmos) {
                float sphereSize = 0.25f;
                foreach (var item in slices)
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawSphere(item.enterPosition, sphereSize);
                    Gizmos.color = Color.red;
                    Gizmos.DrawSphere(item.exitPosition, sphereSize);
                }
            }
            
            
        }
    }
}

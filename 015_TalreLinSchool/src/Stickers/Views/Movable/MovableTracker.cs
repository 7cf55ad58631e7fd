/*
 * Records a time-stamped trail of the tracked Movable's world position while it reports Moving,
 * and exposes that trail through TrackPositions. Each MoveBegin clears the trail. Update then adds
 * a sample at most once per trackFrequency seconds, caps the list at trackMaxCount, and removes at
 * most one entry per frame once it is older than trackLifeTime. With the defaults at 60 fps, each
 * frame's gap of about 0.0167 s exceeds 0.01, so one sample is taken per frame and 100 samples
 * span roughly 1.7 seconds, inside the 2-second lifetime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Stickers.Views.Movable
{
    [RequireComponent(typeof(MovableTracker))]
    public class MovableTracker : MonoBehaviour
    {
        public struct TrackPosition
        {
            public Vector3 position;
            public float time;

            public TrackPosition(Vector3 position, float time)
            {
                this.position = position;
                this.time = time;
            }
        }

        [Header("Parameters")]
        [SerializeField] private float trackFrequency = 0.01f;
        [SerializeField] private int trackMaxCount = 100;
        [SerializeField] private float trackLifeTime = 2;
        [SerializeField] private bool drawGizmos = true;

        [Header("Dependencies")]
        [SerializeField] private Movable movable;

        private List<TrackPosition> trackPositions = new List<TrackPosition>();
        private float trackRecordTimer;

        /// <summary>
        /// Returns the live list, not a copy, so callers see each update and any change they make
        /// affects the trail.
        /// </summary>
        public List<TrackPosition> TrackPositions
        {
            get { return this.trackPositions; }
        }

        void Start()
        {
            // SetMovable ignores a Movable it already holds, so the field is cleared first to make
            // it subscribe to the one assigned in the Inspector.
            Movable initial = movable;
            movable = null;
            SetMovable(initial);
        }

        private void SetMovable(Movable movable)
        {
            // The old Movable is unsubscribed only when it differs from the new one, and a new
            // non-null Movable is subscribed only once. Swapping Movables therefore leaves no
            // duplicate handlers.
            if(this.movable && this.movable != movable)
            {
                this.movable.MoveBegin -= OnMoveBegin;
                this.movable.Move -= OnMove;
                this.movable.MoveEnd -= OnMoveEnd;
            }
            if(movable && this.movable != movable)
            {
                this.movable = movable;
                this.movable.MoveBegin += OnMoveBegin;
                this.movable.Move += OnMove;
                this.movable.MoveEnd += OnMoveEnd;
            }
        }

        private void OnMoveBegin(Movable m, Vector3 p)
        {
            trackPositions.Clear();
            // Starting the timer at the move's begin time delays the first sample by one
            // trackFrequency.
            trackRecordTimer = Time.time;
        }

        private void OnMove(Movable m, Vector3 p)
        {
        }

        private void OnMoveEnd(Movable m, Vector3 p)
        {
        }

        void Update()
        {
            if (movable && movable.Moving)
            {
                if (Time.time - trackRecordTimer >= trackFrequency)
                {
                    trackRecordTimer = Time.time;
                    trackPositions.Add(new TrackPosition(movable.transform.position, Time.time));

                    // When the count exceeds the cap, the oldest sample is dropped, so the list
                    // holds the most recent trackMaxCount positions in time order.
                    if (trackPositions.Count > trackMaxCount)
                    {
                        trackPositions.RemoveAt(0);
                    }
                }
            }

            if (trackPositions.Count > 0)
            {
                // Only the front entry is checked, which holds because samples are appended in
                // time order. After a move ends, the trail drains one entry per frame once the
                // entries pass trackLifeTime.
                if (Time.time - this.trackPositions[0].time > trackLifeTime)
                {
                    trackPositions.RemoveAt(0);
                }
            }
        }

        void OnDrawGizmos()
        {
            if (drawGizmos)
            {
                foreach (TrackPosition t in this.trackPositions)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawSphere(t.position, 0.1f);
                }
            }
        }
    }
}

/*
 * Records one stroke across a sliceable: its world enter and exit points, its creation time, and
 * three lifecycle flags set by Begin, CutSlice and End. Each Just* property compares a flag with a
 * copy taken by Update. Update must therefore run once per frame, after readers have checked the
 * flags; SliceSystem.LateUpdate does this for every live slice.
 */
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem
{

    public class Slice
    {
        public bool Begun { get => begun; }
        public bool Cut { get => cut; }
        public bool Ended { get => ended; }

        /// <summary>
        /// True from the Begin call until the next Update copies begun into begunOld, which gives
        /// readers a one-frame edge.
        /// </summary>
        public bool JustBegun { get => begun && !begunOld; }
        public bool JustCut { get => cut && !cutOld; }
        public bool JustEnded { get => ended && !endedOld; }

        public bool GoodSlice { get => goodSlice; }

        public Vector3 enterPosition;
        public Vector3 exitPosition;
        public float time;
        public Sliceable sliceable;
        private bool ended, cut, begun;
        private bool begunOld, cutOld, endedOld;
        private bool goodSlice;

        private float cutError;

        public Slice(Sliceable sliceable, Vector3 enterPosition, Vector3 exitPosition)
        {
            this.sliceable = sliceable;
            this.enterPosition = enterPosition;
            this.exitPosition = exitPosition;
            time = Time.time;
        }

        public void Begin(bool goodSlice)
        {
            this.begun = true;
            this.goodSlice = goodSlice;
        }

        public void CutSlice(float error)
        {
            cutError = error;
            cut = true;
        }

        public void End()
        {
            ended = true;
        }

        public Vector3 GetMiddlePoint()
        {
            // Steps 0.5 world units from exit toward enter, whatever the stroke length: exit
            // (0,0,0) and enter (4,0,0) give (0.5,0,0). Equal points normalize to zero and return
            // exit.
            return exitPosition + Vector3.Normalize(enterPosition - exitPosition) * 0.5f;
        }

        public Vector3 GetRightPointLocal()
        {
            return sliceable.transform.InverseTransformPoint(GetRightPoint());
        }

        public Vector3 GetRightPoint()
        {
            Vector3 middlePointLocal = sliceable.transform.InverseTransformPoint(GetMiddlePoint());
            Vector3 enterPositionLocal = sliceable.transform.InverseTransformPoint(enterPosition);
            Vector3 exitPositionLocal = sliceable.transform.InverseTransformPoint(exitPosition);

            // Decides in the sliceable's local space: with enter at local x 2, a middle at local x
            // 1 returns enter, and a middle at x 2 or more returns exit.
            if(!(middlePointLocal.x < enterPositionLocal.x))
                return exitPosition; 
            
            return enterPosition;
        }

        public void Update()
        {
            begunOld = begun;
            cutOld = cut;
            endedOld = ended;
        }
    }
}

/*
 * Turns per-frame mouse wheel input into scroll gestures. A gesture starts when the wheel moves,
 * adds each frame's delta to Force while raising onScroll, and ends with onScrollEnd once a check
 * made about every 0.1 seconds finds no wheel movement in that frame.
 */
using UnityEngine;
using System;

namespace VALROVIA.NumberLine
{
    public class MouseScrollController : MonoBehaviour
    {
        private float nextCheckTimer = 0;

        public float Delta => scrollDelta;
        public float Force => scrollForce;

        private bool isScrolling = false;
        private float scrollDelta;
        private float scrollForce;


        public event Action onScroll;
        public event Action onScrollEnd;

        void Update()
        {

            scrollDelta = Input.mouseScrollDelta.y;
            ScrollBegin();
            if (!isScrolling) return;
            Scrolling();

        }

        void ScrollBegin()
        {
            if (Mathf.Abs(scrollDelta) < 0.1f) return;
            if (isScrolling) return;
            scrollForce = nextCheckTimer = 0;
            isScrolling = true;
        }

        void Scrolling()
        {
            // Force keeps its total after the gesture ends, so onScrollEnd listeners can read it;
            // three frames of delta 1 give a Force of 3.
            scrollForce += scrollDelta;
            onScroll?.Invoke();

            nextCheckTimer += Time.deltaTime;
            if (nextCheckTimer > 0.1f)
            {
                nextCheckTimer = 0;
                if (Mathf.Abs(scrollDelta) < 0.1f)
                {
                    ScrollEnd();
                }
            }
            
        }

        void ScrollEnd()
        {
            if (!isScrolling) return;
            isScrolling = false;
            onScrollEnd?.Invoke();
        }
    }
}

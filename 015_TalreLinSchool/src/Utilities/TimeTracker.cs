/*
 * Measures elapsed time with a Stopwatch that runs only while the component is enabled and not
 * paused. Unity lifecycle messages drive it: enabling starts it unless paused, disabling stops it,
 * and application pause or focus loss route through Pause, which keeps the paused flag separate
 * from the enabled state.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public class TimeTracker : MonoBehaviour
    {
        private bool isPaused = false;
        private Stopwatch watch = new Stopwatch();

        public TimeSpan Elapsed => watch.Elapsed;
        public long ElapsedMilliseconds => watch.ElapsedMilliseconds;
        public long ElapsedTicks => watch.ElapsedTicks;
        public bool IsPaused => isPaused;

        private void Start()
        {
            watch.Start();
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Keeps the current running state: a running watch restarts from zero, while a stopped one
        /// is zeroed and stays stopped. Unity also calls a method named Reset in the editor when
        /// the component is added or reset.
        /// </summary>
        public void Reset()
        {
            if (watch.IsRunning)
            {
                watch.Restart();
            }
            else
            {
                watch.Reset();
            }
        }

        public void Pause(bool isPaused)
        {
            if (this.isPaused == isPaused)
            {
                return;
            }

            this.isPaused = isPaused;

            // Resuming while the component is disabled only clears the flag; OnEnable starts the
            // watch later.
            if (isPaused)
            {
                watch.Stop();
            }
            else if (enabled)
            {
                watch.Start();
            }
        }

        private void OnDisable()
        {
            watch.Stop();
        }

        private void OnEnable()
        {
            if (!isPaused)
            {
                watch.Start();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            Pause(pauseStatus);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            Pause(!hasFocus);
        }
    }
}

/*
 * Turns Unity application pause and focus changes into a single sleep/resume state. It calls sleep
 * handlers when the app goes inactive, and resume handlers with the measured inactivity time when
 * it returns. Initialize subscribes to both streams and keeps the subscriptions in a shared set
 * that Dispose tears down. Handlers come from the constructor and can be added or removed later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using static UniRx.ObservableExtensions;

namespace TalreLin.ApplicationEvents {
    public class ApplicationEventManager : IInitializable, IDisposable, IApplicationEventManager {
        /// <summary>
        /// Starts false, so a focus-gained or unpause event arriving before any sleep is ignored.
        /// </summary>
        private bool sleeping;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private readonly CompositeDisposable eventSubscriptions = new CompositeDisposable();
        private readonly List<IApplicationEventHandler> eventHandlers = new List<IApplicationEventHandler>();

        public ApplicationEventManager(IEnumerable<IApplicationEventHandler> handlers) {
            this.eventHandlers.AddRange(handlers);
        }

        public void Initialize() {
            Observable.EveryApplicationPause()
                .Subscribe(this.OnApplicationPause)
                .AddTo(this.eventSubscriptions);

            Observable.EveryApplicationFocus()
                .Subscribe(this.OnApplicationFocus)
                .AddTo(this.eventSubscriptions);
        }

        void OnApplicationFocus(bool focus) {
            SetSleeping(!focus);
        }

        void OnApplicationPause(bool paused) {
            SetSleeping(paused);
        }

        void SetSleeping(bool sleeping) {
            // Pause and focus loss can both fire for one transition; this guard makes the second
            // one a no-op, so the stopwatch isn't restarted and handlers aren't notified twice.
            if (this.sleeping == sleeping) {
                return;
            }
            this.sleeping = sleeping;
            if (sleeping) {
                UnityEngine.Debug.Log("===> sleep");
                this.stopwatch.Restart();
                foreach (var handler in this.eventHandlers.OfType<IApplicationSleepHandler>()) {
                    handler.OnApplicationSleep();
                }

            } else {
                this.stopwatch.Stop();
                var dt = this.stopwatch.Elapsed;
                UnityEngine.Debug.Log($"===> resume {dt} of inactivity");
                // ToList takes a snapshot, so a handler can call Add or Remove during its callback
                // without breaking the enumeration.
                foreach (var handler in this.eventHandlers.OfType<IApplicationResumeHandler>().ToList()) {
                    UnityEngine.Debug.Log("===> resuming IApplicationResumeHandler " + handler.GetType().Name);
                    handler.OnApplicationResume(dt);
                }
            }
        }

        public void Dispose() {
            this.eventSubscriptions.Dispose();
        }

        public void Add(IApplicationResumeHandler handler) {
            this.eventHandlers.Add(handler);
        }

        public void Remove(IApplicationResumeHandler handler) {
            this.eventHandlers.Remove(handler);
        }
    }
}

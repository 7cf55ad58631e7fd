/*
 * Keeps the list of unsent Amplitude events in the injected storage under one key. Initialize
 * loads the stored state, or an empty one if the key is absent, and writes it back at once. Save
 * replaces the whole list with the given events and writes it. GetUnsentEvents converts the stored
 * entries back into events as a fresh list. Dispose writes the state once more. state stays null
 * until Initialize has run, so the other calls depend on it running first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Analytics.AmplitudeWeb
{
    public class AmplitudeWebUnsentEventStorer : IInitializable, IDisposable
    {
        [Inject] private IFullDataStorage dataStorage;
        public const string StorageKey = "amplitudeQueue";

        private State state;

        /// <summary>
        /// The given events replace the stored list rather than adding to it, so callers pass the
        /// full current queue each time.
        /// </summary>
        public void Save(IEnumerable<AmplitudeEvent> amplitudeEvents)
        {
            state.Save(amplitudeEvents);
            Save();
        }

        public IEnumerable<AmplitudeEvent> GetUnsentEvents()
            => state.unsentEvents
                .Select(e => e.ToAmplitudeEvent())
                .ToList();

        public void Initialize()
        {
            Load();
            Save();
        }

        private void Load()
        {
            // On a first run with no stored key, this starts from an empty list, so the logged
            // count is 0.
            state = dataStorage.HasKey(StorageKey)
                ? dataStorage.Get<State>(StorageKey)
                : new State();
            Debug.Log($"{GetType().Name} Restored event queue of {state.unsentEvents.Count}");
        }

        private void Save() => dataStorage.Set(StorageKey, state);

        public void Dispose()
        {
            Save();
            Debug.Log($"{GetType().Name} Storing event queue of {state.unsentEvents.Count}");
        }

        [Serializable]
        public class State : IEquatable<State>
        {
            [SerializeField]
            public List<UnsentEvent> unsentEvents = new List<UnsentEvent>();

            public void Save(IEnumerable<AmplitudeEvent> amplitudeEvents)
            {
                unsentEvents = amplitudeEvents.Select(ev => ev.ToUnsentEvent()).ToList();
            }

            public bool Equals(State other) => other != null && Equals(other.unsentEvents, unsentEvents);
        }
    }
}

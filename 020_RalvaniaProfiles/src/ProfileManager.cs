/*
 * Keeps a capacity-bounded list of profiles and remembers the selection by id. Each change raises
 * its own event, then onState with a fresh snapshot, then pushes a snapshot to every IObserver
 * subscriber. Snapshots from GetState rebuild each profile as a new Profile whose metadata list is
 * copied but whose metadata objects are shared. SetState replaces the contents and only raises
 * onState. Subscribers receive the current snapshot as soon as they subscribe.
 */
using Ralvania.Profiles.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Core;

namespace Ralvania.Profiles
{
    public class ProfileManager : IProfileManager, IStateable<ProfileManagerState>, IObservable<ProfileManagerState>
    {
        const int defaultCapacity = 10;

        /// <summary>
        /// The list's own Capacity serves as the manager's limit; Add refuses to fill past it, so
        /// the list never grows through Add.
        /// </summary>
        readonly List<IProfile> profiles;
        /// <summary>
        /// Stores the selected profile's id rather than a reference, so Current is resolved by
        /// lookup and becomes null once no stored profile has that id.
        /// </summary>
        string current;
        int capacity;

        /// <summary>
        /// Observers
        /// </summary>
        readonly List<IObserver<ProfileManagerState>> observers = new List<IObserver<ProfileManagerState>>();

        /// <summary>
        /// Called on add
        /// </summary>
        public event ProfileHandler onAdded;

        /// <summary>
        /// Called on remove
        /// </summary>
        public event ProfileHandler onRemoved;

        /// <summary>
        /// Called on update
        /// </summary>
        public event ProfileHandler onUpdated;

        /// <summary>
        /// Called on select
        /// </summary>
        public event ProfileHandler onSelected;
        
        /// <summary>
        /// Called on state
        /// </summary>
        public event ProfileManagerStateHandler onState;

        /// <summary>
        /// Total profile capacity
        /// </summary>
        public int Capacity {
            // Reports the backing list's capacity, which is the ceiling Add checks against.
            get => profiles.Capacity;
            set {
                // Existing profiles must still fit; for example, with 4 profiles a value of 3
                // throws.
                if (value < Count)
                {
                    throw new ArgumentOutOfRangeException($"The new capacity value is greater than the amount of existing profiles");
                }
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException($"The capacity must be greater than zero");
                }
                profiles.Capacity = value;
            }
        }

        public IProfile Current {
            // Null when nothing is selected, or after Clear sets the id to an empty string, unless
            // some profile has that id.
            get => profiles.FirstOrDefault(profile => profile.Id == current);
            set {
                // The profile must already be stored according to its Equals, which is id-based
                // for Profile.
                if(!Contains(value)) {
                    throw new ProfileException(value, "{0} not added");
                }
                // Events fire only when the id changes; selecting the already-selected profile
                // does nothing visible.
                var changed = current != value.Id;
                current = value.Id;
                if(changed) {
                    onSelected?.Invoke(value);
                    onState?.Invoke(GetState());
                    NotifyObservers();
                }
            }
        }

        public ProfileManager() {
            // Both constructors start the list at the default capacity of 10.
            profiles = new List<IProfile>(defaultCapacity);
        }

        public ProfileManager(int capacity = defaultCapacity) {
            profiles = new List<IProfile>(capacity);
        }

        public ProfileManager(IEnumerable<IProfile> profiles) : this(defaultCapacity) {
            // AddRange skips Add's duplicate and capacity checks and raises no events; more than
            // 10 profiles make the list grow, and Capacity reports the grown size.
            this.profiles.AddRange(profiles);
        }

        /// <summary>
        /// Only announces a change to a stored profile; it does not replace the stored object.
        /// </summary>
        public void Update(IProfile profile) {
            if(!Contains(profile)) {
                throw new ProfileException(profile, "{0} not added");
            }
            onUpdated?.Invoke(profile);
            onState?.Invoke(GetState());
            NotifyObservers();
        }
        
        public IProfile Get(string id) {
            return profiles.FirstOrDefault(profile => profile.Id == id);
        }
        
        public ProfileManagerState GetState() {
            // Converts every profile, whatever its implementation, into a fresh Profile, so
            // changing a snapshot's list does not touch the stored profiles.
            return new ProfileManagerState{
                profiles = new List<Profile>(profiles.Select(p => new Profile(p.Id, p.Nickname, p.Metadata))),
                current = current,
            };
        }
        
        public void SetState(ProfileManagerState state) {
            // Takes the state's profiles as given, without capacity or duplicate checks, raises no
            // per-profile events and does not notify observers.
            profiles.Clear();
            profiles.AddRange(state.profiles);
            current = state.current;

            onState?.Invoke(state);
        }

        #region ICollection<IProfile> implementation

        public IEnumerator<IProfile> GetEnumerator() => profiles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable) profiles).GetEnumerator();

        public void Add(IProfile item) {
            // Capacity is checked before duplicates, so adding a duplicate to a full manager
            // reports the capacity error.
            if(Count == Capacity) {
                throw new ProfileException(item, "{0} would provoke an excess of capacity");
            }
            
            if(Contains(item)) {
                throw new ProfileException(item, "{0} has already been added");
            }
            
            profiles.Add(item);
            onAdded?.Invoke(item);
            onState?.Invoke(GetState());
            NotifyObservers();
        }

        public void Clear() {
            profiles.Clear();

            // onRemoved is not raised for the cleared profiles; only the state snapshot goes out.
            current = string.Empty;
            
            onState?.Invoke(GetState());
            NotifyObservers();
        }

        public bool Contains(IProfile item) => profiles.Contains(item);

        public void CopyTo(IProfile[] array, int arrayIndex) => profiles.CopyTo(array, arrayIndex);

        public bool Remove(IProfile item) {
            if(!Contains(item)) {
                // Returns true when it succeeds and throws otherwise, so it never returns false.
                throw new ProfileException(item, "{0} has not been added");
            }
            profiles.Remove(item);
            onRemoved?.Invoke(item);
            onState?.Invoke(GetState());
            NotifyObservers();
            return true;
        }
        
        public int Count => profiles.Count;

        bool ICollection<IProfile>.IsReadOnly => ((ICollection<IProfile>) profiles).IsReadOnly;

        #endregion

        #region IObservable<ProfileManagerState> implementation

        public IDisposable Subscribe(IObserver<ProfileManagerState> observer)
        {
            // A repeated subscription is not added again and gets no snapshot, but still receives
            // a working Unsubscriber.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
                observer.OnNext(GetState());
            }    
                
            // The Unsubscriber holds this same observers list, so disposing it removes the
            // observer here.
            return new Unsubscriber<ProfileManagerState>(observers, observer);
        }
        
        void NotifyObservers()
        {
            if (observers.Count > 0)
            {
                // One snapshot is built and shared by all observers, and none is built when there
                // are no observers.
                ProfileManagerState state = GetState();
                foreach (var observer in observers)
                {
                    observer.OnNext(state);
                }
            }
        }
        #endregion
    }
}

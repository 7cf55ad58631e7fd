/*
 * Loads the user type once at construction, from storage when the key exists and otherwise from
 * the default. Each set writes the whole state back and then notifies every observer in list
 * order.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// The user's role, kept in the app storage under "UserType" so a later run starts with it;
    /// each change is told to the IUserTypeObservers.
    /// </summary>
    public class UserTypeManager : IUserTypeManager
    {
        public const string storageKey = "UserType";

        [Serializable]
        public class State
        {
            public UserType userType;
        }

        private readonly IFullDataStorage storage;
        private readonly List<IUserTypeObserver> observers;
        private readonly State state;

        public UserTypeManager(IFullDataStorage storage, List<IUserTypeObserver> observers, UserType defaultUserType = UserType.NA)
        {
            this.storage = storage;
            // A null observer list becomes an empty one, so the setter's loop needs no null check.
            this.observers = observers ?? new List<IUserTypeObserver>();
            state = storage != null && storage.HasKey(storageKey)
                ? storage.Get<State>(storageKey)
                : new State { userType = defaultUserType };
        }

        public UserType UserType
        {
            get => state.userType;
            // There is no equality check, so setting the current value again still saves it and
            // notifies every observer.
            set
            {
                state.userType = value;
                storage?.Set(storageKey, state);
                // Observers run synchronously after the save. An observer that throws stops the
                // ones after it, although the new value is already stored.
                foreach (var observer in observers)
                    observer.OnUserType(value);
            }
        }
    }
}

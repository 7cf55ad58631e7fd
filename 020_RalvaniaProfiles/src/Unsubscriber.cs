using System;
using System.Collections.Generic;

namespace Ralvania.Profiles
{
    /// <summary>
    /// Removes its observer from the shared list it was given. Generic over the observed item type.
    /// </summary>
    public class Unsubscriber<ProfileManagerState> : IDisposable
    {
        private readonly List<IObserver<ProfileManagerState>> observers;
        private readonly IObserver<ProfileManagerState> observer;

        public Unsubscriber(List<IObserver<ProfileManagerState>> observers, IObserver<ProfileManagerState> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            // Disposing more than once does nothing after the first removal.
            if(observers.Contains(observer))
                observers.Remove(observer);
        }
    }
}

/*
 * Removes one observer from the shared observer list it was given when disposed. It holds the same
 * list instance the subscriber was added to. Disposing again, or after the observer is already
 * gone, does nothing because membership is checked first.
 */
using System;
using System.Collections.Generic;

namespace Ralvania.Profiles
{
    public class Unsubscriber<T> : IDisposable
    {
        private readonly List<IObserver<T>> observers;
        private readonly IObserver<T> observer;

        public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            if(observers.Contains(observer))
                observers.Remove(observer);
        }
    }
}

/*
 * A FIFO queue that holds at most capacity items by dropping the oldest when a new one arrives.
 * Its Enqueue hides the base method, so calls made through a Queue<T> reference skip the cap.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Analytics.AmplitudeWeb
{
    public class CappedQueue<T> : Queue<T>
    {
        private int capacity;

        public CappedQueue(int capacity) : base(capacity)
        {
            this.capacity = capacity;
        }

        /// <summary>
        /// Only the first capacity items of the collection are kept, and the rest are ignored.
        /// </summary>
        public CappedQueue(int capacity, IEnumerable<T> collection) : base(collection.Take(capacity))
        {
            this.capacity = capacity;
        }

        public event CappedQueueEvent OnCapacityReached;

        public new void Enqueue(T item)
        {
            // With capacity 3 and 3 items queued, the event fires once, one oldest item is
            // dequeued, and the new item brings the count back to 3.
            if (Count >= capacity && OnCapacityReached != null) OnCapacityReached();
            while (Count >= capacity) Dequeue();
            base.Enqueue(item);
        }

        public void Dequeue(int amount)
        {
            for (var i = 0; i < amount; i++) Dequeue();
        }

        public void AddRange(IEnumerable<T> collection)
        {
            foreach (var item in collection)
            {
                Enqueue(item);
            }
        }

        public delegate void CappedQueueEvent();
    }
}

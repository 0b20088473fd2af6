using System.Collections.Generic;

namespace Timber_and_Stone
{
    /// <summary>
    /// The set mirrors the queue's contents for a fast duplicate check. An item can be enqueued
    /// again after it has been dequeued.
    /// </summary>
    class UniqueQueue<T> //queue that holds each item only once
    {
        private HashSet<T> set;
        private Queue<T> queue;

        public UniqueQueue()
        {
            set = new HashSet<T>();
            queue = new Queue<T>();
        }

        public int Count
        {
            get
            {
                return queue.Count;
            }
            private set { }
        }

        /// <summary>
        /// Adds the specified item to the queue.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <returns>true if the item was added to the queue; false if the item is already present in the queue.</returns>
        public bool Enqueue(T item)
        {
            // HashSet.Add returns false when the item is already present, and then the queue is
            // left unchanged.
            if (set.Add(item))
            {
                queue.Enqueue(item);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Dequeues the next item in the queue.
        /// </summary>
        /// <returns>next item in the queue.</returns>
        public T Dequeue()
        {
            // Queue.Dequeue throws InvalidOperationException when the queue is empty.
            T itm = queue.Dequeue();
            // Removing the item from the set allows it to be enqueued again later.
            set.Remove(itm);
            return itm;
        }
    }
}

using System.Collections.Generic;
using System.Threading;

namespace Timber_and_Stone.Collections
{
    /// <summary>
    /// A queue shared between threads: Dequeue waits until an item is there, so the pathfinder's
    /// worker threads sleep until a request is enqueued.
    /// </summary>
    public class BlockingQueue<T>
    {
        private readonly Queue<T> queue = new Queue<T>();

        public void Enqueue(T item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
                Monitor.Pulse(queue);
            }
        }

        public T Dequeue()
        {
            lock (queue)
            {
                while (queue.Count == 0)
                    Monitor.Wait(queue);
                return queue.Dequeue();
            }
        }
    }
}

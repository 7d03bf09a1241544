/*
 * Unbounded thread-safe FIFO whose Dequeue blocks until an item is available; both methods lock
 * the inner queue, and each Enqueue pulses it to wake one waiting consumer.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace SensorView.Collections
{
    public class BlockingQueue<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();

        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        public void Enqueue(T item)
        {
            lock (_queue)
            {
                _queue.Enqueue(item);
                Monitor.Pulse(_queue);
            }
        }

        public T Dequeue()
        {
            lock (_queue)
            {
                // Loops instead of checking once because a woken consumer can find the item
                // already taken by another; the wait has no timeout.
                while (_queue.Count == 0)
                {
                    Monitor.Wait(_queue);
                }

                return _queue.Dequeue();
            }
        }
    }
}

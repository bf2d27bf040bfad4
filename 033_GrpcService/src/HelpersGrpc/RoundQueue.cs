/*
 * Keeps a bounded FIFO: when full, RoundlyEnqueue drops the oldest item first, so capacity 3
 * holding a,b,c becomes b,c,d.
 */
using System.Collections.Generic;

namespace GrpcService.HelpersGrpc
{
    public class RoundQueue<T> : Queue<T>
    {
        int capacity;
        public RoundQueue(int capacity) : base(capacity)
        {
            this.capacity = capacity;
        }
        public void RoundlyEnqueue(T item)
        {
            if (Count >= capacity)
            {
                Dequeue();
            }
            Enqueue(item);
        }
    }
}

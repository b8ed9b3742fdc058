using System.Collections.Generic;
using System.Threading;

namespace garviNo.Cornerstone.Utility {
    /// <summary>
    /// Implement a producer-consumer queue optimised for speed and for zero garbase collection.
    /// This particular variation supports a single producer and a single consumer.
    /// The queue has a fixed size and is implemented as a circular buffer.
    /// As long as the queue does not overflow then it can enqueue indefinitely.
    /// It never allocates anything (except from type T[] at construction).
    /// </summary>
    public class ProducerConsumerQueue<T> {
        private T[] items;
        private int maxItems;
        private int writePos;
        private int readPos;

        public ProducerConsumerQueue(int maxItems) {

            // One slot more than the items held, so a full buffer never brings writePos back onto readPos.
            this.maxItems = maxItems + 1;
            items = new T[this.maxItems];
        }

        /// <summary>
        /// Called by the producer to indicate an item is available, and write it to the queue.
        /// </summary>
        public void Enqueue(T item) {
            // No space check: more writes than the queue holds, without a dequeue, bring writePos
            // back to readPos, which Dequeue reads as empty.
            items[writePos] = item;
            Volatile.Write(ref writePos, writePos + 1 == maxItems ? 0 : writePos + 1);
        }

        /// <summary>
        /// Called by the consumer to retrieve items from the queue.
        /// </summary>
        public IEnumerable<T> Dequeue() {
            // Snapshot, so items enqueued during this iteration wait for the next call.
            var instantWritePos = Volatile.Read(ref writePos);

            while(readPos != instantWritePos) {
                yield return items[readPos]; // Go round this loop with each item in the queue (fast!)
                // readPos moves only when the caller asks for the next item. An item taken just
                // before the caller stops is yielded again next time.
                readPos++;
                
                if (readPos == maxItems)
                    readPos=0;
            }
        }

        public void Clear()
        {
            writePos = readPos = 0;
        }
    }
}

using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Min-queue with insert, remove-min, clear and
    /// emptiness check operations.
    /// </summary>
    public interface ICyMinQueue<K,V>
    {
        /// <summary>
        /// Queues a value under a key; RemoveFirst hands back the entry with the smallest key.
        /// </summary>
        void Add(K key, V value);

        /// <summary>
        /// The pair is value first, then key, the reverse of the Add arguments.
        /// </summary>
        KeyValuePair<V,K> RemoveFirst();

        /// <summary>
        /// Throw away all data queued so far.
        /// </summary>
        void Clear();

        /// <summary>
        /// Return true iff there's no more data in the queue.
        /// </summary>
        /// <returns>true iff all data has been removed.</returns>
        bool IsEmpty();
    }
}

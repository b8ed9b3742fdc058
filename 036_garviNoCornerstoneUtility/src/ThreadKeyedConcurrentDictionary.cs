/*
 * Keeps one value per thread, keyed by the calling thread's Thread object and guarded by a
 * ReaderWriterLockSlim. Read, Add, AddOrUpdate and Delete each touch only the current thread's
 * entry. Add also runs Purge at most once per PurgeFrequencySeconds, which disposes and drops the
 * entries of dead threads. Lock and Unlock hold the write lock across several calls, and Clear
 * checks for that. Count and GetAll read the dictionary without taking the lock.
 */
using System.Collections.Generic;
using System.Threading;
using System;

namespace garviNo.Cornerstone.Utility
{
    public class ThreadKeyedConcurrentDictionary<T> where T : class
    {
        public ThreadKeyedConcurrentDictionary()
        {
            // By default Add triggers a purge after more than 300 seconds.
            PurgeFrequencySeconds = 300; //5 Minutes
        }

        public int PurgeFrequencySeconds { get; set; }

        public T Read()
        {
            cacheLock.EnterReadLock();

            T result;
            try
            {
                // The indexer throws KeyNotFoundException when the current thread has no entry,
                // and the finally still releases the read lock.
                result = innerCache[Thread.CurrentThread];
            }
            finally
            {
                cacheLock.ExitReadLock();
            }
            return result;
        }
        public void Add(T value)
        {
            cacheLock.EnterWriteLock();

            try
            {
                // Dictionary.Add throws ArgumentException if this thread already has an entry, and
                // in that case the purge check is skipped.
                innerCache.Add(Thread.CurrentThread, value);
                
                // TickCount counts milliseconds and wraps around. The unchecked int subtraction
                // still gives the right elapsed time across a wrap. With the default of 300, a
                // purge runs once more than 300000 ms have passed.
                if (unchecked(Environment.TickCount - (int)previousPurgeFrequencyTime) > PurgeFrequencySeconds * 1000)
                {
                    Purge();
                    // The timestamp is reset only after a purge, so the next one waits a full
                    // interval.
                    previousPurgeFrequencyTime = Environment.TickCount;
                }
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }
        public bool AddWithTimeout(T value, int timeout)
        {
            // The timeout is in milliseconds. If the lock isn't acquired in time, the method
            // returns false and adds nothing. Unlike Add, it never purges.
            if (cacheLock.TryEnterWriteLock(timeout))
            {
                try
                {
                    innerCache.Add(Thread.CurrentThread, value);
                }
                finally
                {
                    cacheLock.ExitWriteLock();
                }
                return true;
            }
            else
                return false;
        }

        public enum AddOrUpdateStatus
        {
            Added,
            Updated,
            Unchanged
        };
        public AddOrUpdateStatus AddOrUpdate(T value)
        {
            // An upgradeable read lock lets the lookup run alongside plain readers and upgrades to
            // the write lock only when something must change.
            cacheLock.EnterUpgradeableReadLock();
            try
            {
                T tempResult = null;
                if (innerCache.TryGetValue(Thread.CurrentThread, out tempResult))
                {
                    // This is a reference comparison, so storing the same instance again returns
                    // Unchanged without taking the write lock.
                    if (tempResult == value)
                        return AddOrUpdateStatus.Unchanged;

                    cacheLock.EnterWriteLock();
                    try
                    {
                        innerCache[Thread.CurrentThread] = value;
                    }
                    finally
                    {
                        cacheLock.ExitWriteLock();
                    }
                    return AddOrUpdateStatus.Updated;
                }
                else
                {
                    cacheLock.EnterWriteLock();
                    try
                    {
                        innerCache.Add(Thread.CurrentThread, value);
                    }

                    finally
                    {
                        cacheLock.ExitWriteLock();
                    }
                    return AddOrUpdateStatus.Added;
                }
            }
            finally
            {
                cacheLock.ExitUpgradeableReadLock();
            }
        }
        public void Delete()
        {
            cacheLock.EnterWriteLock();

            try
            {
                // Removing a missing entry does nothing, and the removed value is not disposed,
                // unlike in Purge.
                innerCache.Remove(Thread.CurrentThread);
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }
        public int Count
        {
            get
            {
                return innerCache.Count;
            }
        }
        public IEnumerable<T> GetAll()
        {
            foreach (T value in innerCache.Values)
                yield return value;
        }
        public void Clear()
        {
            // The lock is created without recursion, so when Lock already holds the write lock,
            // EnterWriteLock would throw. In that case the dictionary is cleared directly.
            if (cacheLock.IsWriteLockHeld)
            {
                innerCache.Clear();
                return;
            }
            cacheLock.EnterWriteLock();
            try
            {
                innerCache.Clear();
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Must be paired with Unlock on the same thread. Unlock without a held write lock throws
        /// SynchronizationLockException.
        /// </summary>
        public void Lock()
        {
            cacheLock.EnterWriteLock();
        }
        public void Unlock()
        {
            cacheLock.ExitWriteLock();
        }

        /// <summary>
        /// Purge takes no lock of its own. Add calls it while holding the write lock.
        /// </summary>
        public void Purge()
        {
            var terminatedThreads = new List<Thread>();
            // Dead threads are collected first because removing keys while enumerating them would
            // break the enumerator.
            foreach (var thread in innerCache.Keys)
            {
                bool isInvalidThread = false;
                try
                {
                    if (!thread.IsAlive)
                        isInvalidThread = true;
                }
                catch
                {
                    // Any exception while reading IsAlive counts the thread as gone.
                    isInvalidThread = true;
                }
                if (isInvalidThread)
                    terminatedThreads.Add(thread);
            }
            foreach (var thread in terminatedThreads)
            {
                T cachedObject = innerCache[thread];
                IDisposable disposable = cachedObject as IDisposable;
                // Values that implement IDisposable are disposed before removal.
                if (disposable != null)
                    disposable.Dispose();

                innerCache.Remove(thread);
            }
        }

        private ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        private Dictionary<Thread, T> innerCache = new Dictionary<Thread, T>();
        /// <summary>
        /// This starts at construction time, so the first purge comes at least one interval after
        /// the object is created.
        /// </summary>
        private long previousPurgeFrequencyTime = Environment.TickCount;
    }
}

/*
 * Stores list items in a dictionary keyed by index, so slots that were never set take no space and
 * read as null. endIndex is one past the highest index written through Add or the indexer setter.
 * Count and the enumerators run from 0 to endIndex and yield null for the gaps.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace garviNo.Cornerstone.Utility
{
    public class SparseList<T> : IList<T> where T : class
    {
        #region Enums
        #endregion

        #region Delegates
        #endregion

        #region Events
        #endregion

        #region Methods

        #region Constructors
        #endregion

        #region Properties

        public IEnumerable<T> All
        {
            get
            {
                // For an empty list with only list[4] set, this yields four nulls and then the
                // item.
                for (int i = 0; i < endIndex; i++)
                {
                    T item = default(T);
                    if (items.ContainsKey(i))
                        item = items[i];
                    yield return item;
                }
            }
        }

        private int endIndex = 0;

        #endregion

        #endregion

        #region Fields and Consts

        private Dictionary<int, T> items = new Dictionary<int, T>();
        #endregion


        #region IEnumerable

        public IEnumerator<T> GetEnumerator()
        {
            return this.All.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.All.GetEnumerator();
        }
        #endregion

        #region IList<T>

        /// <summary>
        /// Compares with ==, which under the class constraint is reference equality. Dictionary
        /// order is not index order, so if the same reference sits at several indices, the key
        /// returned is not necessarily the lowest.
        /// </summary>
        public int IndexOf(T sought)
        {
            int found = -1;
            foreach (var kvp in items)
            {
                if (kvp.Value == sought)
                {
                    found = kvp.Key;
                    break;
                }
            }
            return found;
        }

        public void Insert(int index, T item)
        {
            // Overwrites the slot without shifting later items and without changing endIndex.
            items[index] = item;
        }

        public void RemoveAt(int index)
        {
            // Leaves a gap: later items keep their indices, the slot reads as null, and Count does
            // not change.
            items.Remove(index);
        }

        public T this[int index]
        {
            get 
            {
                T result = null;
                if (items.ContainsKey(index))
                    result = items[index];
                
                return result;
            }
            set
            {
                items[index] = value;
                if (index >= endIndex)
                    endIndex = index + 1;
            }
        }

        #endregion

        #region ICollection<T>

        public void Add(T item)
        {
            // Appends after the highest written index: after list[4] = x on an empty list, Add
            // places its item at 5.
            items[endIndex++] = item;
        }

        public void Clear()
        {
            this.items.Clear();
            this.endIndex = 0;
        }

        public bool Contains(T item)
        {
            return this.IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This uninituitve, but it returns the dictionary's end index, not the number of items in it
        /// </summary>
        public int Count
        {
            get { return this.endIndex; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            bool found = false;
            foreach (var kvp in items)
            {
                if (kvp.Value == item)
                {
                    items.Remove(kvp.Key);
                    found = true;
                    // Leaving the loop right after the removal is required, since changing the
                    // dictionary during foreach makes the next MoveNext throw
                    // InvalidOperationException.
                    break;
                }
            }
            return found;
        }
        #endregion

    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Utility
{
	#region Description
	/*
	EISet<T>

	1 Adds sorting on keys, which will always be done on add, but not on remove.
	2 Keeps the underlying list in sorted order so that lookups can use a binary search.
	
	The sort order is maintained to increase performance of reads, and decrease
	performance of writes.
	 */
	#endregion

	#region public class EISet<T> : IEnumerable<T>, ICollection<T>, ISet<T>, ICloneable, IEnumerable, ICollection
	public class EISet<T> : IEnumerable<T>, ICollection<T>, Iesi.Collections.Generic.ISet<T>, ICloneable, IEnumerable, ICollection
	{
		/// <summary>
		/// Kept in ascending order by Comparer&lt;T&gt;.Default, so every lookup is a BinarySearch.
		/// T must be comparable, or the first search throws InvalidOperationException.
		/// </summary>
		private List<T> objects = new List<T>();

		void ICollection<T>.Add(T item)
		{
			// A negative result is the complement of the insertion point. Inserting at ~index
			// keeps the order, and an equal item is never added twice.
			int index = objects.BinarySearch(item);
			
			if (index < 0)
				objects.Insert(~index, item);
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return objects.GetEnumerator();
		}

		#region ISet<T> Members

		public bool Add(T o)
		{
			bool added = false;

			int index = objects.BinarySearch(o);

			if (index < 0)
			{
				objects.Insert(~index, o);
				added = true;
			}

			return added;
		}

		public bool AddAll(ICollection<T> c)
		{
			bool containerChanged = false;

			foreach (T o in c)
			{
				bool objectWasAdded = Add(o);

				if (objectWasAdded)
					containerChanged = true;
			}

			return containerChanged;
		}

		public bool ContainsAll(ICollection<T> c)
		{
			// An empty argument yields false, not true.
			bool containsAllItems = c.Count > 0;

			foreach (T o in c)
			{
				int indexOfObject = objects.BinarySearch(o);
				
				if (indexOfObject < 0)
				{
					containsAllItems = false;
					break;
				}
			}

			return containsAllItems;
		}

		public Iesi.Collections.Generic.ISet<T> ExclusiveOr(Iesi.Collections.Generic.ISet<T> a)
		{
			throw new NotSupportedException();
		}

		public Iesi.Collections.Generic.ISet<T> Intersect(Iesi.Collections.Generic.ISet<T> a)
		{
			throw new NotSupportedException();
		}
		
		public bool IsEmpty
		{
		    get { return (objects.Count == 0); }
		}

		public Iesi.Collections.Generic.ISet<T> Minus(Iesi.Collections.Generic.ISet<T> a)
		{
			throw new NotSupportedException();
		}
		
		public bool RemoveAll(ICollection<T> c)
		{
			bool containerChanged = false;

			foreach (T o in c)
			{
				int itemIndex = objects.BinarySearch(o);
				
				if (itemIndex >= 0)
				{
					objects.RemoveAt(itemIndex);
					containerChanged = true;
				}
			}

			return containerChanged;
		}

		public bool RetainAll(ICollection<T> c)
		{
			bool containerChanged = false;
			List<T> collected = null;

			// Matches are gathered first because removing from objects while iterating it would
			// throw InvalidOperationException.
			foreach (T o in objects)
			{
				bool c_contains_o = c.Contains(o);

				if (!c_contains_o)
				{
					if (collected == null)
						collected = new List<T>();

					collected.Add(o);
					containerChanged = true;
				}
			}

			if (containerChanged)
				foreach (T o in collected)
				{
					// List.Remove finds the item by Equals with a linear scan, not through the
					// sort order.
					objects.Remove(o);
				}

			return containerChanged;
		}

		public Iesi.Collections.Generic.ISet<T> Union(Iesi.Collections.Generic.ISet<T> a)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region ICollection<T> Members

		public void Clear()
		{
			objects.Clear();
		}

		public bool Contains(T item)
		{
			int index = objects.BinarySearch(item); 

			return (index >= 0);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				array[arrayIndex + i] = objects[i];
			}
		}

		public int Count
		{
			get { return objects.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(T item)
		{
			bool removed = false;
			
			int index = objects.BinarySearch(item);

			if (index >= 0)
			{				
				objects.RemoveAt(index);
				removed = true;
			}

			return removed;
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return objects.GetEnumerator();
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			// Only a T[] is accepted; any other array type throws InvalidCastException.
			CopyTo((T[]) array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			// The inner list itself is handed out as the lock object.
			get { return objects; }
		}

		#endregion
	}
	#endregion
}

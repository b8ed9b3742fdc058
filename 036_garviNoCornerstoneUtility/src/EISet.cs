/*
 * Keeps a set of distinct items in a List<T> held in ascending order by Comparer<T>.Default, so
 * Add, Remove and Contains find an item's place by binary search. The bulk methods such as AddAll,
 * RemoveAll, UnionWith and ExceptWith go through the same searches. The subset, superset and
 * equality tests instead copy items into a HashSet<T> and compare by equality rather than by
 * order.
 */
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
	public class EISet<T> : IEnumerable<T>, ICollection<T>, ISet<T>, ICloneable, IEnumerable, ICollection
	{
		/// <summary>
		/// Invariant: the list is sorted ascending and holds no two items that compare equal; every
		/// insert goes through BinarySearch, so the order never has to be rebuilt.
		/// </summary>
		private List<T> objects = new List<T>();

		void ICollection<T>.Add(T item)
		{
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

			// When the item is absent, BinarySearch returns the bitwise complement of the
			// insertion point. For [2,5,9] and item 7 it returns ~2, that is -3, and ~index gives
			// 2, so 7 lands between 5 and 9.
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
			// Starts false when c is empty, so ContainsAll of an empty collection returns false.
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

		public ISet<T> ExclusiveOr(ISet<T> a)
		{
			throw new NotSupportedException();
		}

		public ISet<T> Intersect(ISet<T> a)
		{
			throw new NotSupportedException();
		}
		
		public bool IsEmpty
		{
		    get { return (objects.Count == 0); }
		}

		public ISet<T> Minus(ISet<T> a)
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
					// RemoveAt shifts the later items down, which keeps them in order.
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

			// Items to drop are only collected here and removed after the loop, because changing
			// objects while foreach walks it makes the List enumerator throw
			// InvalidOperationException.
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
					objects.Remove(o);
				}

			return containerChanged;
		}

		public ISet<T> Union(ISet<T> a)
		{
			throw new NotSupportedException();
		}

		public void UnionWith(IEnumerable<T> other)
		{
			foreach (T o in other)
				Add(o);
		}

		public void IntersectWith(IEnumerable<T> other)
		{
			// Copying other into a List makes RetainAll's c.Contains a linear scan, so this costs
			// about Count times the size of other.
			RetainAll(new List<T>(other));
		}

		public void ExceptWith(IEnumerable<T> other)
		{
			RemoveAll(new List<T>(other));
		}

		public void SymmetricExceptWith(IEnumerable<T> other)
		{
			// The HashSet drops duplicates in other, so each value toggles once. With the set
			// {1,2} and other [2,3,3], 2 is removed and 3 is added once, giving {1,3}.
			foreach (T o in new HashSet<T>(other))
			{
				if (!Remove(o))
					Add(o);
			}
		}

		public bool IsSubsetOf(IEnumerable<T> other)
		{
			// Uses the HashSet's default equality comparer, which may differ from the ordering
			// comparer that BinarySearch uses.
			return new HashSet<T>(other).IsSupersetOf(objects);
		}

		public bool IsSupersetOf(IEnumerable<T> other)
		{
			return new HashSet<T>(objects).IsSupersetOf(other);
		}

		public bool IsProperSubsetOf(IEnumerable<T> other)
		{
			return new HashSet<T>(other).IsProperSupersetOf(objects);
		}

		public bool IsProperSupersetOf(IEnumerable<T> other)
		{
			return new HashSet<T>(objects).IsProperSupersetOf(other);
		}

		public bool Overlaps(IEnumerable<T> other)
		{
			foreach (T o in other)
				if (Contains(o))
					return true;
			return false;
		}

		public bool SetEquals(IEnumerable<T> other)
		{
			return new HashSet<T>(objects).SetEquals(other);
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
			// Throws InvalidCastException unless array is a T[].
			CopyTo((T[]) array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			// Returns the internal list itself, so a lock on SyncRoot locks the object that holds
			// the items.
			get { return objects; }
		}

		#endregion
	}
	#endregion
}

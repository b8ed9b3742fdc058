/*
 * Wraps a fixed-size array whose indexer clamps out-of-range indexes to the nearest end instead of
 * throwing.
 */
namespace Lightwave.Core
{
	public class Indexers<T>
	{
		private T[] items;

		public Indexers(int length)
		{
			Length = length;
			items = new T[Length];
		}

		public int Length { get; set; }
		/// <summary>
		/// Example: with Length 3, index -2 reads item 0 and index 7 reads item 2. With Length 0,
		/// every access throws.
		/// </summary>
		public T this[int index]
		{
			get
			{
				if (index < 0)
				{
					index = 0;
				}
				else if (index >= Length)
				{
					index = Length - 1;
				}

				return items[index];
			}
			set
			{
				if (index < 0)
				{
					index = 0;
				}
				else if (index >= Length)
				{
					index = Length - 1;
				}

				items[index] = value;
			}
		}
	}
}

using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Similar to a .NET Stack, but this stack has a maximum size, after which the 
    /// oldest opbjects are discarded.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MaxStack<T>
    {
        /// <summary>
        /// items[0] is the top of the stack, so the list runs newest to oldest.
        /// </summary>
        int maxSize;
        List<T> items;
        // Items shared from the stack this one was cloned from; that stack disposes them.
        List<object> borrowed = new List<object>();

        /// <summary>
        /// Create a new instance of a MaxStack
        /// </summary>
        /// <param name="max">Maximum number of items the stack will contain.</param>
        public MaxStack( int max )
        {
            // max must be at least 1. The List constructor throws for negative values, and Push
            // indexes items[-1] when max is 0.
            maxSize = max;
            items = new List<T>( maxSize );
        }

        /// <summary>
        /// Clone the stack.  The contents in the stack do not clone, just the list.  Therefore
        /// you can Push/Pop on items of the clone without affecting the original stack.  The clone
        /// will have the same maximum size.
        /// </summary>
        /// <returns></returns>
        public MaxStack<T> Clone()
        {
            // Built through reflection so a subclass clones as its own type. A subclass therefore
            // needs a public (int) constructor, or GetConstructor returns null and Invoke throws.
            MaxStack<T> newStack = (MaxStack<T>)GetType().GetConstructor(new Type[] { typeof( int ) }).Invoke(new object[ 1 ] { maxSize });
            foreach (T item in items)
            {
                // ICloneable items are cloned; all others are shared with the original stack.
                ICloneable cloneableItem = item as ICloneable;
                if ( cloneableItem != null )
                {
                    newStack.items.Add( (T)cloneableItem.Clone() );
                }
                else
                {
                    newStack.items.Add(item);
                    newStack.borrowed.Add(item);
                }
            }

            return newStack;
        }

        /// <summary>
        /// Clear all items from the stack. Calls Dispose() on them if they are IDisposable and not shared from a cloned stack.
        /// </summary>
        public void Clear()
        {
            // Clear disposes items, but Pop does not; a popped item becomes the caller's to
            // dispose.
            foreach (T item in items)
            {
                IDisposable disposableItem = item as IDisposable;
                if (disposableItem != null && !IsBorrowed( item ) )
                {
                    disposableItem.Dispose();
                }
            }
            items.Clear();
            borrowed.Clear();
        }

        private bool IsBorrowed( T item )
        {
            return borrowed.Exists( b => ReferenceEquals( b, item ) );
        }

        /// <summary>
        /// Add item to the top ( pos = 0 ) of the stack.  If the maximum is reached, the past one is removed.
        /// </summary>
        /// <param name="value"></param>
        public void Push( T value )
        {
            // When full, the bottom item is disposed and dropped first. With max 3 and [c,b,a],
            // Push(d) disposes a and leaves [d,c,b].
            if ( items.Count == maxSize )
            {
                T item = items[ items.Count - 1 ];
                IDisposable disposableItem = item as IDisposable;
                if (disposableItem != null && !IsBorrowed( item ))
                {
                    disposableItem.Dispose();
                }
                items.RemoveAt(items.Count - 1);
            }

            // Inserting at index 0 shifts every element, so each push costs time proportional to
            // Count.
            items.Insert( 0, value );
        }

        /// <summary>
        /// Pops the item from the top ( pos = 0 ) of the stack.
        /// </summary>
        /// <returns></returns>
        public T Pop()
        {
            if ( items.Count > 0 )
            {
                T item = items[0];
                items.RemoveAt( 0 );

                return item; 
            }
            else
            {
                // An empty stack throws rather than returning default(T).
                throw new InvalidOperationException( "Stack is empty" ); 
            }
        }

        /// <summary>
        /// Shows the item in the top ( pos = 0 ) of the stack, without removing it from the stack.
        /// </summary>
        /// <returns></returns>
        public T Peek()
        {
            if ( items.Count > 0 )
            {
                T item = items[0];

                return item; 
            }
            else
            {
                throw new InvalidOperationException( "Stack is empty" ); 
            }
        }

        public int Count
        {
            get
            {
                return items.Count; 
            }
        }
    }
}

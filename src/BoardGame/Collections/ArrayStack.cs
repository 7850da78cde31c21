using System;
using System.Collections.Generic;

namespace BoardGame.Collections
{
    /// <summary>
    /// Keeps arrays of one length for reuse. Shared between threads.
    /// </summary>
    internal class ArrayRecycler<T>
    {
        private readonly int length;
        private readonly Stack<T[]> free = new Stack<T[]>();

        public ArrayRecycler(int length)
        {
            this.length = length;
        }

        public T[] Rent()
        {
            lock (free)
            {
                if (free.Count > 0)
                {
                    return free.Pop();
                }
            }
            return new T[length];
        }

        /// <summary>
        /// Takes back an array it gave out; arrays of another length are left to the collector.
        /// </summary>
        public void Return(T[] array)
        {
            if (array == null || array.Length != length)
            {
                return;
            }
            lock (free)
            {
                free.Push(array);
            }
        }
    }

    /// <summary>
    /// A stack over an array from a recycler; it grows when full. Dispose gives the array back, so
    /// a stack must be disposed once and not used after.
    /// </summary>
    internal struct ArrayStack<T> : IDisposable
    {
        private readonly ArrayRecycler<T> recycler;
        private T[] items;
        private int count;

        public ArrayStack(ArrayRecycler<T> recycler)
        {
            this.recycler = recycler;
            items = recycler.Rent();
            count = 0;
        }

        public int Count
        {
            get { return count; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return items[index];
            }
        }

        public void Push(T item)
        {
            if (count == items.Length)
            {
                T[] larger = new T[Math.Max(4, items.Length * 2)];
                Array.Copy(items, larger, count);
                recycler.Return(items);
                items = larger;
            }
            items[count++] = item;
        }

        public void RemoveLast()
        {
            if (count == 0)
            {
                throw new InvalidOperationException("The stack is empty");
            }
            count--;
        }

        public void Clear()
        {
            count = 0;
        }

        public bool IsEmpty()
        {
            return count == 0;
        }

        /// <summary>
        /// The index of the first item equal to item, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            return count == 0 ? -1 : Array.IndexOf(items, item, 0, count);
        }

        public void Dispose()
        {
            if (items != null)
            {
                recycler.Return(items);
            }
            items = null;
            count = 0;
        }
    }
}

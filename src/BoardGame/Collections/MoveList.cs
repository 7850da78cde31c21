using System;

namespace BoardGame.Collections
{
    /// <summary>
    /// A short list used as a stack (the steps of a capture path), over a recycled array. Copies
    /// made with the copy constructor have their own storage; each list must be disposed once.
    /// </summary>
    internal struct MoveList<T> : IDisposable
    {
        private static readonly ArrayRecycler<T> Recycler = new ArrayRecycler<T>(16);

        private ArrayStack<T> items;

        public static MoveList<T> Create()
        {
            return new MoveList<T> { items = new ArrayStack<T>(Recycler) };
        }

        public MoveList(MoveList<T> other)
        {
            items = new ArrayStack<T>(Recycler);
            for (int i = 0; i < other.Count; i++)
            {
                items.Push(other[i]);
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public void Add(T item)
        {
            items.Push(item);
        }

        public void RemoveLast()
        {
            items.RemoveLast();
        }

        public T Last()
        {
            return items[items.Count - 1];
        }

        public void Dispose()
        {
            items.Dispose();
        }
    }
}

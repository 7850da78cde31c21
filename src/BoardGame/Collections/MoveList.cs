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

        private T[] items;
        private int count;

        public static MoveList<T> Create()
        {
            return new MoveList<T> { items = Recycler.Rent(), count = 0 };
        }

        public MoveList(MoveList<T> other)
        {
            items = Recycler.Rent();
            count = 0;
            for (int i = 0; i < other.count; i++)
            {
                Add(other.items[i]);
            }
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

        public void Add(T item)
        {
            if (count == items.Length)
            {
                T[] larger = new T[items.Length * 2];
                Array.Copy(items, larger, count);
                Recycler.Return(items);
                items = larger;
            }
            items[count++] = item;
        }

        public void RemoveLast()
        {
            if (count == 0)
            {
                throw new InvalidOperationException("The list is empty");
            }
            count--;
        }

        public T Last()
        {
            return this[count - 1];
        }

        public void Dispose()
        {
            Recycler.Return(items);
            items = null;
            count = 0;
        }
    }
}

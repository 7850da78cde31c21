using System;

namespace BoardGame.Collections
{
    /// <summary>
    /// A value that gives its own hash code.
    /// </summary>
    internal interface ICountable
    {
        int GetHash();
    }

    /// <summary>
    /// A fixed-size hash map that forgets: 2^bits buckets of a few slots each, the newest entry
    /// first. A new key pushes the oldest entry of its bucket out. The search's transposition table.
    /// </summary>
    internal class BucketMap<K, V>
        where K : ICountable, IEquatable<K>
    {
        private struct Slot
        {
            public bool Used;
            public K Key;
            public V Value;
        }

        private Slot[] slots;
        private int mask;
        private int ways;

        /// <summary>
        /// Allocates 2^bits buckets of ways slots each, all empty.
        /// </summary>
        public void Initialize(int bits, int ways)
        {
            this.ways = ways;
            mask = (1 << bits) - 1;
            slots = new Slot[(mask + 1) * ways];
        }

        public void ClearAll()
        {
            Array.Clear(slots, 0, slots.Length);
        }

        public bool TryGet(K key, out V value)
        {
            int first = (key.GetHash() & mask) * ways;
            for (int i = first; i < first + ways; i++)
            {
                if (slots[i].Used && slots[i].Key.Equals(key))
                {
                    value = slots[i].Value;
                    return true;
                }
            }
            value = default(V);
            return false;
        }

        /// <summary>
        /// Replaces the value of a key already held; otherwise puts the key first in its bucket.
        /// </summary>
        public void Put(K key, V value)
        {
            int first = (key.GetHash() & mask) * ways;
            int i = first;
            while (i < first + ways - 1 && !(slots[i].Used && slots[i].Key.Equals(key)))
            {
                i++;
            }
            // i is the slot of the key, or the last slot of the bucket; the entries before it move
            // one down and the key goes first.
            for (; i > first; i--)
            {
                slots[i] = slots[i - 1];
            }
            slots[first].Used = true;
            slots[first].Key = key;
            slots[first].Value = value;
        }
    }
}

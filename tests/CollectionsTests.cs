/*
 * Unit tests for three collections: a map that keeps a fixed number of the newest entries in each
 * hash bucket, an array-backed stack that takes its arrays from a recycler, and a list used as a
 * stack whose copy constructor gives an independent list. The Key struct lets a test choose each
 * key's hash, so different keys can be forced into one bucket while equality still compares only
 * Id.
 */
using System;
using BoardGame.Collections;
using Xunit;

namespace Program.Tests
{
    public class CollectionsTests
    {
        /// <summary>
        /// A key whose hash is given, so that keys can be made to share a bucket.
        /// </summary>
        private struct Key : ICountable, IEquatable<Key>
        {
            public int Id;
            public int Hash;

            public int GetHash() { return Hash; }
            public bool Equals(Key other) { return Id == other.Id; }
        }

        /// <summary>
        /// Builds a key; two keys are equal when their ids match, whatever hashes they carry.
        /// </summary>
        private static Key K(int id, int hash) { return new Key { Id = id, Hash = hash }; }

        [Fact]
        public void BucketMapKeepsTheNewestEntriesOfEachBucket()
        {
            var map = new BucketMap<Key, string>();
            map.Initialize(4, 2);
            string value;

            Assert.False(map.TryGet(K(1, 3), out value));
            map.Put(K(1, 3), "a");
            // The test expects hash 19 to land in the same bucket as hash 3, so that bucket now
            // holds ids 1 and 2.
            map.Put(K(2, 3 + 16), "b");
            map.Put(K(1, 3), "a2");
            map.Put(K(9, 4), "other bucket");

            Assert.True(map.TryGet(K(1, 3), out value));
            Assert.Equal("a2", value);
            Assert.True(map.TryGet(K(2, 3 + 16), out value));
            Assert.Equal("b", value);

            // A third key of the full bucket pushes out its oldest entry (2; 1 was put again later).
            map.Put(K(3, 3), "c");
            // Equality ignores Hash, so this lookup would find id 2 if it were still in the shared
            // bucket.
            Assert.False(map.TryGet(K(2, 3), out value));
            Assert.True(map.TryGet(K(1, 3), out value));
            Assert.True(map.TryGet(K(3, 3), out value));
            // Key 9 lives in another bucket, so it is not pushed out.
            Assert.True(map.TryGet(K(9, 4), out value));

            map.ClearAll();
            Assert.False(map.TryGet(K(1, 3), out value));
            Assert.False(map.TryGet(K(9, 4), out value));
        }

        [Fact]
        public void ArrayStackGrowsAndFinds()
        {
            var recycler = new ArrayRecycler<int>(2);
            var stack = new ArrayStack<int>(recycler);
            Assert.True(stack.IsEmpty());

            for (int i = 0; i < 5; i++)
            {
                // Value 10*i sits at index i, so index 4 holds 40 and 30 is found at index 3.
                stack.Push(i * 10);
            }

            Assert.Equal(5, stack.Count);
            Assert.Equal(40, stack[4]);
            Assert.Equal(3, stack.IndexOf(30));
            Assert.Equal(-1, stack.IndexOf(7));
            Assert.Throws<ArgumentOutOfRangeException>(() => stack[5]);

            stack.Clear();
            Assert.True(stack.IsEmpty());
            Assert.Equal(-1, stack.IndexOf(0));
            stack.Dispose();
        }

        [Fact]
        public void MoveListIsAStackAndItsCopyIsItsOwn()
        {
            var list = MoveList<int>.Create();
            for (int i = 1; i <= 20; i++)
            {
                list.Add(i);
            }
            var copy = new MoveList<int>(list);

            list.RemoveLast();
            list.RemoveLast();

            Assert.Equal(18, list.Count);
            Assert.Equal(18, list.Last());
            Assert.Equal(20, copy.Count);
            Assert.Equal(20, copy.Last());
            // The values 1 to 20 sit at indices 0 to 19, so index 6 holds 7.
            Assert.Equal(7, copy[6]);

            copy.Add(21);
            Assert.Equal(18, list.Count);
            Assert.Equal(21, copy[20]);

            list.Dispose();
            copy.Dispose();
        }
    }
}

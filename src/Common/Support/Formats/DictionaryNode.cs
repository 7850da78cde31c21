using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace Common.Support.Formats
{
    /// <summary>
    /// Serializable object that provide dictionary(map).
    /// </summary>
    internal class DictionaryNode : IPersistable, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, IPersistable>>, System.Collections.IEnumerable
    {
        private Dictionary<int, IPersistable> items;
        /// <summary>
        /// Create map object.
        /// </summary>
        public DictionaryNode()
        {
            items = new Dictionary<int, IPersistable>();
        }

        [Obfuscation]
        public void Add(int key, IPersistable value)
        {
            // Uses the indexer, so adding an existing key replaces its value instead of throwing.
            items[key] = value;
        }

        /// <summary>
        /// Map count
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public bool ContainsKey(int key)
        {
            return items.ContainsKey(key);
        }

        public IPersistable this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }

        /// <summary>
        /// Save map object
        /// </summary>
        /// <param name="visitor">Bynary serializator object</param>
        public void Save(INodeVisitor visitor)
        {
            visitor.Enter(this);
        }
        /// <summary>
        /// Load map object
        /// </summary>
        /// <param name="visitor">Bynary serializator object</param>
        public void Load(INodeVisitor visitor)
        {
            visitor.Exit(this);
        }

        /// <summary>
        /// Get the enumerator object.
        /// </summary>
        /// <returns>Enumerator object</returns>
        public IEnumerator<KeyValuePair<int, IPersistable>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Get the enumerator object.
        /// </summary>
        /// <returns>Enumerator object</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)items).GetEnumerator();
        }
    }
}

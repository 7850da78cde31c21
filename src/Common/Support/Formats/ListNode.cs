using System.Collections.Generic;
using System.Collections;

namespace Common.Support.Formats
{
    /// <summary>
    /// Serializable object that provide array-list.
    /// </summary>
    internal class ListNode : IPersistable, IEnumerable<IPersistable>, IEnumerable
    {
        /// <summary>
        /// Items are kept in insertion order, and that order is also the order written and read
        /// back.
        /// </summary>
        private List<IPersistable> items;
        /// <summary>
        /// Create instance of object.
        /// </summary>
        public ListNode()
        {
            items = new List<IPersistable>();
        }
        /// <summary>
        /// Add element to sequence.
        /// </summary>
        /// <param name="node">Object to add</param>
        public void Add(IPersistable node)
        {
            this.items.Add(node);
        }
        /// <summary>
        /// Count of sequence elements.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }
        /// <summary>
        /// Sequence element by index.
        /// </summary>
        /// <param name="index">Index of element</param>
        /// <returns>Sequence element</returns>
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
        /// Save sequence object
        /// </summary>
        /// <param name="visitor">Bynary serializator object</param>
        public void Save(INodeVisitor visitor)
        {
            visitor.Enter(this);
        }
        /// <summary>
        /// Load sequence object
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
        public IEnumerator<IPersistable> GetEnumerator()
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

using System;

namespace Common.Support.Formats
{
    /// <summary>
    /// Serializable object that provide string value.
    /// </summary>
    internal class StringNode : IPersistable
    {
        /// <summary>
        /// String value
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        public void Save(INodeVisitor visitor)
        {
            visitor.Enter(this);
        }

        public void Load(INodeVisitor visitor)
        {
            visitor.Exit(this);
        }
    }
}

using System;

namespace Common.Support.Formats
{
    /// <summary>
    /// Serializable object that provide timepan value.
    /// </summary>
    internal class TimeSpanNode : IPersistable
    {
        /// <summary>
        /// Value of timespan objec
        /// </summary>
        public TimeSpan Duration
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

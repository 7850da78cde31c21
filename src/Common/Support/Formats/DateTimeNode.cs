using System;

namespace Common.Support.Formats
{
    /// <summary>
    /// Serializable object that provide date time value.
    /// </summary>
    internal class DateTimeNode : IPersistable
    {
        /// <summary>
        /// Value of date time object
        /// </summary>
        public DateTime Timestamp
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

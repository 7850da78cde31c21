using System;

namespace Common.Support.Formats
{
    /// <summary>
    /// Exception of serialization module
    /// </summary>
    internal class NodeFormatException : Exception
    {
        public NodeFormatException(string message)
            : base(message)
        {
        }
    }
}

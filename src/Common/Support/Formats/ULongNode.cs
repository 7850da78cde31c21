/*
 * Holds one ulong for saving and loading; Save hands the node to the visitor's Enter and Load to
 * its Exit.
 */
namespace Common.Support.Formats
{
    internal class ULongNode : IPersistable
    {
        public ulong Number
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

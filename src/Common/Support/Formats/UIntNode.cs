/*
 * Holds one uint for saving and loading; Save hands the node to the visitor's Enter and Load to
 * its Exit.
 */
namespace Common.Support.Formats
{
    internal class UIntNode : IPersistable
    {
        public uint Number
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

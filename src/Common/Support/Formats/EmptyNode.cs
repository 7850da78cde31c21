/*
 * Stands for a null value in a saved tree; NodeConverter writes it for null inputs and reads it
 * back as default.
 */
namespace Common.Support.Formats
{
    /// <summary>
    /// Void serializable object.
    /// </summary>
    internal class EmptyNode : IPersistable
    {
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

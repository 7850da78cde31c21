namespace Common.Support.Formats
{
    /// <summary>
    /// A node of the save tree: it hands itself to the visitor, which writes or reads its payload.
    /// </summary>
    internal interface IPersistable
    {
        void Save(INodeVisitor visitor);

        void Load(INodeVisitor visitor);
    }
}

/*
 * Declares the contracts for a tree of persistable nodes: a slot that gets and sets one node,
 * delegates that convert items to nodes and nodes to values, an enumeration of node kinds, and a
 * visitor with Enter and Exit hooks for each node type.
 */
namespace Common.Support.Formats
{
    interface INodeSlot
    {
        IPersistable GetNode();
        void SetNode(IPersistable node);
    }

    /// <summary>
    /// Converts an item of type T into a node.
    /// </summary>
    delegate IPersistable NodeFactory<T>(T item);

    /// <summary>
    /// Works in the opposite direction to NodeFactory, reading a value of type O from a node.
    /// </summary>
    delegate O NodeSelector<O>(IPersistable node);

    enum NodeKind
    {
        Kind0,
        Kind1,
        Kind2,
        Kind3,
        Kind4,
        Kind5,
        Kind6,
        Kind7,
        Kind8,
        Kind9,
        Kind10,
    }

    /// <summary>
    /// Overloads are picked by the argument's static type.
    /// </summary>
    interface INodeVisitor
    {
        void Enter(EmptyNode primitive);
        void Exit(EmptyNode primitive);

        void Enter(BooleanNode primitive);
        void Exit(BooleanNode primitive);

        void Enter(IntNode primitive);
        void Exit(IntNode primitive);

        void Enter(UIntNode primitive);
        void Exit(UIntNode primitive);

        void Enter(LongNode primitive);
        void Exit(LongNode primitive);

        void Enter(ULongNode primitive);
        void Exit(ULongNode primitive);

        void Enter(TimeSpanNode primitive);
        void Exit(TimeSpanNode primitive);

        void Enter(DateTimeNode primitive);
        void Exit(DateTimeNode primitive);

        void Enter(StringNode primitive);
        void Exit(StringNode primitive);

        void Enter(ListNode list);
        void Exit(ListNode list);

        void Enter(DictionaryNode structValue);
        void Exit(DictionaryNode structValue);

        /// <summary>
        /// Unlike the void hooks, this parameterless Exit returns a node.
        /// </summary>
        IPersistable Exit();
    }
}

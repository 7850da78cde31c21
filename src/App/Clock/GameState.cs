using System;
using Common.Support.Formats;

namespace App.Clock
{
    /// <summary>
    /// The state of a game with an optional message (a repetition notice, for example).
    /// </summary>
    internal class GameState : INodeSlot
    {
        private const int StatusKey = 1;
        private const int MessageKey = 2;

        public GameState()
            : this(MoveStatus.Ok, null)
        {
        }

        public GameState(MoveStatus status, string message)
        {
            Status = status;
            Message = message;
        }

        public MoveStatus Status { get; private set; }

        public string Message { get; private set; }

        public IPersistable GetNode()
        {
            return new DictionaryNode
            {
                { StatusKey, NodeConverter.ToNode((int)Status) },
                { MessageKey, NodeConverter.ToNode(Message) }
            };
        }

        public void SetNode(IPersistable node)
        {
            DictionaryNode values = NodeConverter.Cast<DictionaryNode>(node);
            Status = (MoveStatus)NodeConverter.GetInt(values[StatusKey]);
            Message = NodeConverter.ToString(values[MessageKey]);
        }
    }

    /// <summary>
    /// What the search keeps of a position: its best move, score, the depth searched and the
    /// window it was searched with.
    /// </summary>
    internal struct TranspositionEntry<TMove>
    {
        public TMove BestMove;
        public short Score;
        public byte Depth;
        public short Alpha;
        public short Beta;
    }

    /// <summary>
    /// Thrown when a position breaks the rules (a side without pieces, for example).
    /// </summary>
    internal class RuleViolationException : Exception
    {
        public RuleViolationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The colour flip.
    /// </summary>
    internal static class ColorUtil
    {
        /// <summary>The other side: White for Black and Black for White.</summary>
        public static PlayerColor Opponent(PlayerColor color)
        {
            return color == PlayerColor.Black ? PlayerColor.White : PlayerColor.Black;
        }
    }
}

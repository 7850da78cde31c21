/*
 * Describes one step of a move as a kind plus two pieces and two squares. Factory methods fill
 * those five values for each kind, actions are compared by all five values, and each action
 * converts itself to and from a DictionaryNode. ActionSequence chains these steps and reads them
 * by Kind, using the Ghost and King entries to find squares and build text.
 */
using Common.Support.Formats;

namespace App.Clock
{
    class BoardAction : INodeSlot
    {
        #region ctor
        
        //Default ctor
        public BoardAction() { }

        //Fields initialization ctor
        public BoardAction(PieceType kind, BoardUnit movedPiece, Square from, BoardUnit secondPiece, Square to)
		{
            Kind = kind;
            MovedPiece = movedPiece;
            From = from;
            SecondPiece = secondPiece;
            To = to;
		}        

        //Factory method
        static public BoardAction Place(BoardUnit piece, Square square)
        {
            // Place and Capture both put the one piece in both piece slots and the one square in
            // both square slots. They differ only in Kind: Man here, King in Capture.
            return new BoardAction(PieceType.Man, piece, square, piece, square);
        }
        
        //Factory method
        static public BoardAction Capture(BoardUnit piece, Square square)
        {
            return new BoardAction(PieceType.King, piece, square, piece, square);
        }
        
        //Factory method
        static public BoardAction Step(BoardUnit piece, Square from, Square to)
        {
            // With a single piece, both piece slots hold it; the four-argument overload below
            // allows a different second piece.
            return new BoardAction(PieceType.Ghost, piece, from, piece, to);
        }
        
        //Factory method
        static public BoardAction Step(BoardUnit movedPiece, Square from, BoardUnit secondPiece, Square to)
        {
            return new BoardAction(PieceType.Ghost, movedPiece, from, secondPiece, to);
        }
        
        //Factory method
        static public BoardAction Promote(BoardUnit movedPiece, BoardUnit secondPiece, Square square)
        {
            // Uses the Wall kind, with From and To both set to the one square.
            return new BoardAction(PieceType.Wall, movedPiece, square, secondPiece, square);
        }

        /// <summary>
        /// If either side is null, the two are equal only when both are null. Otherwise all five
        /// properties must match under the == defined for PieceType, BoardUnit and Square.
        /// </summary>
        public static bool operator == (BoardAction moveA, BoardAction moveB)
        {
            if (object.ReferenceEquals(moveA, null) || object.ReferenceEquals(moveB, null))
                return object.ReferenceEquals(moveA, moveB);

            return moveA.Kind == moveB.Kind && moveA.MovedPiece == moveB.MovedPiece && moveA.SecondPiece == moveB.SecondPiece && moveA.From == moveB.From && moveA.To == moveB.To;
        }

        public static bool operator !=(BoardAction moveA, BoardAction moveB)
        {
            return !(moveA == moveB);
        }
        #endregion


        #region public properties
        
        public PieceType Kind { get; set; }
        public BoardUnit MovedPiece { get; set; }
        public Square From { get; set; }
        public BoardUnit SecondPiece { get; set; }
        public Square To { get; set; }
        
        public override bool Equals(object obj)
        {
            if (obj is BoardAction)
            {
                BoardAction move = (BoardAction)(obj);

                return this == move;
            }
            
            return false;
        }

        /// <summary>
        /// Hashes only Kind, From and SecondPiece, which is a subset of what == compares. Equal
        /// actions therefore always share a hash, while actions that differ only in MovedPiece or
        /// To collide.
        /// </summary>
        public override int GetHashCode()
        {
            return Kind.GetHashCode() ^ From.GetHashCode() ^ SecondPiece.GetHashCode();
        }
        #endregion


        #region public methods
        
        #region INodeSlot realization

        /// <summary>
        /// Kind is stored as its int value; the other four values go through NodeConverter.ToNode
        /// under their Fields numbers.
        /// </summary>
        public IPersistable GetNode()
        {
            return new DictionaryNode
            {
	             { (int) Fields.KindField, NodeConverter.ToNode((int) Kind) }
	            ,{ (int) Fields.MovedPiece, NodeConverter.ToNode(MovedPiece) }
	            ,{ (int) Fields.From, NodeConverter.ToNode(From) }
	            ,{ (int) Fields.SecondPiece, NodeConverter.ToNode(SecondPiece) }
	            ,{ (int) Fields.To, NodeConverter.ToNode(To) }
            };
        }

        public void SetNode(IPersistable data)
        {
            DictionaryNode dataDictionary = NodeConverter.Cast<DictionaryNode>(data);

            // Reads back the int written by GetNode and casts it to PieceType. The cast accepts
            // any int, not just the declared members.
            Kind = (PieceType) NodeConverter.GetInt(dataDictionary[(int) Fields.KindField]);
            From = NodeConverter.ReadObject<Square>(dataDictionary[(int) Fields.From]);
            MovedPiece = NodeConverter.ReadObject<BoardUnit>(dataDictionary[(int) Fields.MovedPiece]);
            To = NodeConverter.ReadObject<Square>(dataDictionary[(int) Fields.To]);
            SecondPiece = NodeConverter.ReadObject<BoardUnit>(dataDictionary[(int) Fields.SecondPiece]);
        }
        #endregion
                             
        #endregion

        #region private nested types declarations
        /// <summary>
        /// Stored keys come from these numbers, so declaration order does not matter. Each number
        /// must stay as it is for data written earlier to be read.
        /// </summary>
        private enum Fields
        {
             KindField = 1
            ,MovedPiece = 2
            ,From = 4
            ,SecondPiece = 3
            ,To = 5
        }
        #endregion
    }
}

/*
 * Holds an ordered list of BoardAction steps that together make up one move. It compares sequences
 * element by element, finds the move's source and target squares and its text form from the
 * Ghost-kind steps, and writes itself to and reads itself from a DictionaryNode. Actions are added
 * only at the end through Append. Every query walks the linked list from First, or from Last for
 * the target fallback and ContainsKind. A Notation that is set takes precedence over the text
 * built from the steps in both ToString and GetNotation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using Common.Support.Formats;

namespace App.Clock
{
    class ActionSequence : IEnumerable<BoardAction>, INodeSlot
    {
        /// <summary>
        /// Order matters here: equality, source and target lookup and ToString all rely on the
        /// insertion order that AddLast keeps.
        /// </summary>
        private readonly LinkedList<BoardAction> movesSequence;

        #region ctor

        //Default ctor
        public ActionSequence()
        {
            movesSequence = new LinkedList<BoardAction>();
        }

        /// <summary>
        /// Two sequences are equal when both are null, or when they hold the same number of actions
        /// and each pair at the same position is equal under BoardAction's ==. One null and one
        /// non-null sequence are unequal.
        /// </summary>
        public static bool operator == (ActionSequence move1, ActionSequence move2)
        {
            if (object.ReferenceEquals(move1, null) && object.ReferenceEquals(move2, null))
                return true;

            if (object.ReferenceEquals(move1, null) || object.ReferenceEquals(move2, null))
                return false;
                                   
            LinkedListNode<BoardAction> move1Node = move1.movesSequence.First;
            LinkedListNode<BoardAction> move2Node = move2.movesSequence.First;
            
            // Walks both lists in step and stops at the first mismatch or when the shorter list
            // runs out.
            for (; move1Node != null && move2Node != null; move1Node = move1Node.Next, move2Node = move2Node.Next)
            {
                if (move1Node.Value != move2Node.Value)
                    return false;
            }

            // The sequences are equal only if both lists ran out together. For [a, b] against [a,
            // b, c] the loop exits with move1Node null and move2Node on c, so the result is false.
            return move1Node == null && move2Node == null;
        }

        public static bool operator !=(ActionSequence move1, ActionSequence move2)
        {
            return !(move1 == move2);
        }
              
        public override bool Equals(object obj)
        {
            if (obj is ActionSequence)
            {
                ActionSequence move = (ActionSequence)(obj);

                return this == move;
            }

            return false;
        }

        /// <summary>
        /// XOR of the element hashes ignores order, so [a, b] and [b, a] hash alike. A pair of
        /// equal actions cancels out, so [a, a] hashes to 0, as does an empty sequence. Sequences
        /// equal under == always get the same hash. The value follows the current contents, so it
        /// shifts after Append.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            for (LinkedListNode<BoardAction> moveNode = movesSequence.First; moveNode != null; moveNode = moveNode.Next)
            {
                hash ^= moveNode.Value.GetHashCode();
            }
            
            return hash;

        }
        #endregion
        

        #region public methods

        public void Append(BoardAction move) 
        {
            this.movesSequence.AddLast(move);
        }

        /// <summary>
        /// The first pass looks for a Ghost action whose moved piece has Kind Direction.Center. If
        /// there is none, it takes the From of the earliest Ghost action. It throws when no Ghost
        /// action exists, for example on an empty sequence.
        /// </summary>
        public Square FindSourceSquare()
        {
            foreach (BoardAction move in this.movesSequence)
            {
                if (move.MovedPiece.Kind == Direction.Center && move.Kind == PieceType.Ghost)
                    return move.From;
            }

            //In case of take
            foreach (BoardAction move in this.movesSequence)
            {
                if (move.Kind == PieceType.Ghost)
                    return move.From;
            }

            throw new Exception("Incorrect BoardMove, can't find source position");
        }

        /// <summary>
        /// Uses the same first pass as FindSourceSquare, but the fallback scans from the end. For
        /// Ghost steps a to b and then b to c it returns c, the To of the latest Ghost action,
        /// while FindSourceSquare returns a.
        /// </summary>
        public Square FindTargetSquare()
        {
            foreach (BoardAction move in this.movesSequence)
            {
                if (move.MovedPiece.Kind == Direction.Center && move.Kind == PieceType.Ghost)
                    return move.To;
            }

            //In case of take
            foreach (BoardAction move in EnumerateReversed())
            {
                if (move.Kind == PieceType.Ghost)
                    return move.To;
            }

            throw new Exception("Incorrect BoardMove, can't find target position");
        }

        
        public bool IsEmpty
        {
            get
            {
                return movesSequence.First == null;
            }
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Notation))
                return Notation;

            // Only Ghost actions are printed, each as From then To, with single spaces between
            // pairs.
            StringBuilder str = new StringBuilder();

            for (LinkedListNode<BoardAction> moveNode = movesSequence.First; moveNode != null; moveNode = moveNode.Next)
            {
                if (moveNode.Value.Kind == PieceType.Ghost)
                {
                    if (str.Length != 0)
                        str.Append(" ");

                    str.Append(moveNode.Value.From);
                    // The separator is ':' when the very next action has kind King and '-'
                    // otherwise. For Ghost(a,b), King, Ghost(b,c) the text is a:b b-c.
                    str.Append(moveNode.Next != null && moveNode.Next.Value.Kind == PieceType.King ? ":" : "-");
                    str.Append(moveNode.Value.To);
                }
            }
            
            return str.ToString();
        }

        public string Notation { get; set; }

        public string Comment { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Unlike ToString, this gives only the overall source-to-target pair. It throws the
        /// FindSourceSquare exception when no Ghost action is present.
        /// </summary>
        public string GetNotation()
        {
            if (!string.IsNullOrEmpty(Notation))
                return Notation;

            return string.Concat(this.FindSourceSquare(), "-", this.FindTargetSquare());
        }
        
        /// <summary>
        /// Scans from Last, which gives the same answer as a forward scan; the result is false for
        /// an empty sequence.
        /// </summary>
        public bool ContainsKind(PieceType kind)
        {
            for (LinkedListNode<BoardAction> moveNode = movesSequence.Last; moveNode != null; moveNode = moveNode.Previous)
            {
                if (moveNode.Value.Kind == kind)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Yields actions from last to first by walking node links. FindTargetSquare uses it to
        /// reach the latest Ghost action first.
        /// </summary>
        public IEnumerable<BoardAction> EnumerateReversed()
        {
            for (LinkedListNode<BoardAction> moveNode = movesSequence.Last; moveNode != null; moveNode = moveNode.Previous)
            {
                yield return moveNode.Value;
            }
        }
        #endregion


        #region IEnumerable<BoardAction> realization
    
        public IEnumerator<BoardAction> GetEnumerator()
        {
            return movesSequence.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return movesSequence.GetEnumerator();
        }
        #endregion
       
        #region INodeSlot realization

        /// <summary>
        /// Each value is stored under its Fields number cast to int. SetNode looks up the same
        /// keys, so both methods must keep using the same Fields members.
        /// </summary>
        public IPersistable GetNode()
        {
            return new DictionaryNode
            {
	             { (int) Fields.MovesSequence, NodeConverter.ToNode<BoardAction>(movesSequence) }
	            ,{ (int) Fields.LabelString, NodeConverter.ToNode(Label) }
	            ,{ (int) Fields.NotationString, NodeConverter.ToNode(Notation) }
	            ,{ (int) Fields.CommentString, NodeConverter.ToNode(Comment) }
            };
        }
        
        /// <summary>
        /// Expects the dictionary shape that GetNode produces. Because movesSequence is readonly,
        /// the actions are filled into that existing instance rather than into a new list.
        /// </summary>
        public void SetNode(IPersistable data)
        {
            DictionaryNode dataDictionary = NodeConverter.Cast<DictionaryNode>(data);
            
            NodeConverter.FillCollection<BoardAction>(movesSequence, dataDictionary[(int) Fields.MovesSequence]);
            Label = NodeConverter.ToString(dataDictionary[(int) Fields.LabelString]);
            Notation = NodeConverter.ToString(dataDictionary[(int) Fields.NotationString]);
            Comment = NodeConverter.ToString(dataDictionary[(int) Fields.CommentString]);
        }
        #endregion

        #region private nested types declarations
        /// <summary>
        /// The numbers, not the declaration order, are the stored keys. Renumbering a member would
        /// leave data written earlier unreadable under that key.
        /// </summary>
        private enum Fields
        {
             MovesSequence = 1
            ,NotationString = 3
            ,CommentString = 4
            ,LabelString = 2
        }
        #endregion 
    }
}

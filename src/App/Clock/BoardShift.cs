/*
 * Holds a board position as a dictionary from Square to BoardUnit, where a missing key means an
 * empty square. ApplyMove runs the BoardAction steps of an ActionSequence forward, and UndoMove
 * runs their inverses in reverse order, so applying a move and then undoing it on the same board
 * restores the dictionary. Equality and hashing look only at content, and ToString draws a text
 * diagram from the top rank down.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace App.Clock
{
	class BoardShift:IEnumerable<KeyValuePair<Square,BoardUnit>>
	{
		public void Clear()
		{
			pieces.Clear();
		}
		/// <summary>
		/// Two boards are equal when they hold the same number of entries and every square in left
		/// holds an equal BoardUnit in right. Both operands must be non-null, since pieces is read
		/// directly.
		/// </summary>
		public static bool operator ==(BoardShift left,BoardShift right)
		{
			if(left.pieces.Count!=right.pieces.Count){return false;}
			foreach(KeyValuePair<Square,BoardUnit>a in left.pieces)
			{
				BoardUnit b;
				if(!right.pieces.TryGetValue(a.Key,out b)){return false;}
				if(a.Value!=b){return false;}
			}
			return true;
		}
		public BoardUnit this[Square pos]
		{
			get{return pieces[pos];}
			set{pieces[pos]=value;}
		}
		public static bool operator !=(BoardShift left,BoardShift right)
		{
			return!(left==right);
		}
		public override bool Equals(object other)
		{
			if(other is BoardShift)
			{
				BoardShift a=(BoardShift)other;
				return this==a;
			}
			return false;
		}
		/// <summary>
		/// Only the square hashes are XORed together, which stays consistent with == because equal
		/// boards always share the same set of keys.
		/// </summary>
		public override int GetHashCode()
		{
			int a=0;
			foreach(KeyValuePair<Square,BoardUnit>b in pieces){a^=b.Key.GetHashCode();}
			return a;
		}
		/// <summary>
		/// Dictionary.Add throws if the square is already occupied, while the indexer setter
		/// overwrites instead.
		/// </summary>
		public void Place(Square square,BoardUnit piece)
		{
			pieces.Add(square,piece);
		}
		public bool IsEmpty(Square square)
		{return!pieces.ContainsKey(square);}
		public void RemovePiece(Square square)
		{
			if(IsEmpty(square)){return;}
			pieces.Remove(square);
		}
		public void ApplyMove(ActionSequence move)
		{
			foreach(BoardAction a in move)
			{ApplyChange(a);}
		}
		public int CountPiece(BoardUnit piece)
		{
			int a=0;
			foreach(KeyValuePair<Square,BoardUnit>b in pieces){if(b.Value==piece){a++;}}
			return a;
		}
		/// <summary>
		/// Man adds MovedPiece at From, King removes From, Ghost clears From and puts SecondPiece
		/// at To, and Wall replaces the unit on From with SecondPiece. Add throws on an occupied
		/// square, and the Ghost lookup throws on an empty one.
		/// </summary>
		public virtual void ApplyChange(BoardAction action)
		{
			switch(action.Kind)
			{
				case PieceType.Man:pieces.Add(action.From,action.MovedPiece);break;
				case PieceType.King:pieces.Remove(action.From);break;
				case PieceType.Ghost:{BoardUnit a=pieces[action.From];pieces.Remove(action.From);
					pieces.Add(action.To,action.SecondPiece);}break;
				case PieceType.Wall:{pieces[action.From]=action.SecondPiece;}break;
			}
		}
		/// <summary>
		/// Steps are undone last-first, so each inverse sees the board exactly as it was right
		/// after that step.
		/// </summary>
		public void UndoMove(ActionSequence move)
		{
			foreach(BoardAction a in move.EnumerateReversed())
			{UndoChange(a);}
		}
		/// <summary>
		/// Each case inverts ApplyChange for the same Kind, restoring MovedPiece wherever the
		/// forward step placed SecondPiece or removed a unit.
		/// </summary>
		public virtual void UndoChange(BoardAction action)
		{
			switch(action.Kind)
			{
				case PieceType.Man:pieces.Remove(action.From);break;
				case PieceType.King:pieces.Add(action.From,action.MovedPiece);break;
				case PieceType.Ghost:{BoardUnit a=pieces[action.To];pieces.Remove(action.To);
					pieces.Add(action.From,action.MovedPiece);}break;
				case PieceType.Wall:{pieces[action.From]=action.MovedPiece;}break;
			}
		}
		public IEnumerator<KeyValuePair<Square,BoardUnit>> GetEnumerator()
		{
			return pieces.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return((System.Collections.IEnumerable)pieces).GetEnumerator();
		}
		public int CountColor(PlayerColor color)
		{
			int a=0;
			foreach(KeyValuePair<Square,BoardUnit>b in pieces)
			{if(b.Value.Color==color){a++;}}
			return a;
		}
		public int WhiteCount
		{
			get{return CountColor(PlayerColor.Black);}
		}
		public int BlackCount
		{
			get{return CountColor(PlayerColor.White);}
		}
		/// <summary>
		/// Returns true for an empty board, since the loop finds nothing to reject.
		/// </summary>
		public bool AllPiecesOfKind(Direction kind)
		{
			foreach(KeyValuePair<Square,BoardUnit>a in pieces){if(a.Value.Kind!=kind){return false;}}
			return true;
		}
		/// <summary>
		/// Black units print as W or w and all others as B or b, lowercase when Kind is NorthEast.
		/// </summary>
		private static char GetSymbol(BoardUnit piece)
		{
			if(piece.Color==PlayerColor.Black)
			{if(piece.Kind!=Direction.NorthEast)
			{return'W';}
			else{return'w';}}
			if(piece.Kind!=Direction.NorthEast){return'B';}
			else{return'b';}
		}
		public string Diagram
		{
			get{return ToString();}
		}
		public override string ToString()
		{
			return ToString(new Square(8,8));
		}
		/// <summary>
		/// Rows run from size.Rank-1 down to 0, each prefixed with its number and '|', with '.' for
		/// empty squares and CRLF at the end. A last line of two spaces and file letters follows,
		/// so the default 8 by 8 board starts with "7|" and ends with "  ABCDEFGH".
		/// </summary>
		public string ToString(Square size)
		{
			StringBuilder a=new StringBuilder();
			for(short b=(short)(size.Rank-1);b>=0;b--)
			{
				a.Append(b).Append('|');
				for(short c=0;c<size.File;c++)
				{
					Square d=new Square(c,b);
					BoardUnit e;
					if(pieces.TryGetValue(d,out e))
					{a.Append(GetSymbol(e));}
					else{a.Append('.');}
				}
				a.Append("\r\n");
			}
			a.Append("  ");
			for(int b=0;b<size.File;b++)
			{a.Append((char)('A'+b));}
			return a.ToString();
		}
		public void DeletePiece(Square square)
		{
			pieces.Remove(square);
		}
		private readonly Dictionary<Square,BoardUnit>pieces=new Dictionary<Square,BoardUnit>();
	}
}

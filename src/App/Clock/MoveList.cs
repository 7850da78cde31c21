/*
 * Collects candidate moves as ActionSequence items, together with the side to move and a move
 * number. Filters by source square, target square or changed piece kind each return a new list.
 * AllSameMove and GetChangedPieceTypes inspect the Wall actions inside each sequence, and equality
 * compares the side and the moves in order.
 */
using System;
using System.Collections.Generic;
namespace App.Clock
{
	class MoveList : IEnumerable<ActionSequence>, IEquatable<MoveList>
	{
		private readonly List<ActionSequence> moves;
		public MoveList(PlayerColor sideToMove = PlayerColor.Black, int moveNumber = 0)
		{
			moves = new List<ActionSequence>();
			SideToMove = sideToMove;
			MoveNumber = moveNumber;
		}
		public ActionSequence this[int index]
		{
			get{return moves[index];}
		}
		public int Count
		{
			get{return moves.Count;}
		}
		public int MoveNumber
		{
			get;set;
		}
		public PlayerColor SideToMove
		{
			get;set;
		}
		public IEnumerator<ActionSequence> GetEnumerator()
		{
			return moves.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return((System.Collections.IEnumerable)moves).GetEnumerator();
		}
		public void Add(ActionSequence move)
		{
			moves.Add(move);
		}
		/// <summary>
		/// Filtered lists are built with Black and 0, not with this list's SideToMove and
		/// MoveNumber.
		/// </summary>
		public MoveList MovesFrom(Square source)
		{
			MoveList a=new MoveList(PlayerColor.Black,0);
			foreach(ActionSequence b in moves){if(b.FindSourceSquare()==source){a.Add(b);}}
			return a;
		}
		public MoveList MovesTo(Square target)
		{
			MoveList a=new MoveList(PlayerColor.Black,0);
			foreach(ActionSequence b in moves){if(b.FindTargetSquare()==target){a.Add(b);}}
			return a;
		}
		public MoveList MovesBetween(Square source,Square target)
		{
			MoveList a=new MoveList(PlayerColor.Black,0);
			foreach(ActionSequence b in moves){if(b.FindSourceSquare()==source&&b.FindTargetSquare()==target){a.Add(b);}}
			return a;
		}
		/// <summary>
		/// A sequence is added once for each matching Wall action, so a sequence holding two such
		/// actions appears twice in the result.
		/// </summary>
		public MoveList MovesOfPieceType(Direction kind)
		{
			MoveList a=new MoveList(PlayerColor.Black,0);
			foreach(ActionSequence b in moves)
			{
				foreach(BoardAction c in b){if(c.Kind==PieceType.Wall&&c.SecondPiece.Kind==kind){a.Add(b);}}
			}
			return a;
		}
		/// <summary>
		/// Returns false for an empty list. Otherwise every move must contain a Wall action and
		/// share the first move's source and target squares.
		/// </summary>
		public bool AllSameMove
		{
			get
			{
				if(Count==0){return false;}
				if(!this[0].ContainsKind(PieceType.Wall)){return false;}
				Square a=this[0].FindSourceSquare();
				Square b=this[0].FindTargetSquare();
				for(int c=1;c<Count;c++)
				{
					if(a!=this[c].FindSourceSquare()||b!=this[c].FindTargetSquare()||!this[c].ContainsKind(PieceType.Wall))
					{return false;}
				}
				return true;
			}
		}
		/// <summary>
		/// Returns each distinct SecondPiece kind found in Wall actions, in the order it is first
		/// seen.
		/// </summary>
		public IList<Direction> GetChangedPieceTypes()
		{
			List<Direction> a=new List<Direction>();
			for(int b=0;b<Count;b++)
			{
				foreach(BoardAction c in this[b])
				{
					if(c.Kind==PieceType.Wall&&!a.Contains(c.SecondPiece.Kind))
					{a.Add(c.SecondPiece.Kind);}
				}
			}
			return a;
		}
		public int IndexOfMove(ActionSequence move)
		{return moves.IndexOf(move);}
		/// <summary>
		/// Count alone works as a hash, since equal lists always have equal counts.
		/// </summary>
		public override int GetHashCode()
		{
			return Count;
		}
		public override bool Equals(object other)
		{
			return Equals(other as MoveList);
		}
		public static bool operator !=(MoveList left,MoveList right)
		{
			return!(left==right);
		}
		public static bool operator ==(MoveList left,MoveList right)
		{
			if(Object.ReferenceEquals(left,null)&&Object.ReferenceEquals(right,null)){return true;}
			if(Object.ReferenceEquals(left,null)){return false;}
			if(Object.ReferenceEquals(right,null)){return false;}
			return left.Equals(right);
		}
		/// <summary>
		/// MoveNumber is not compared. Moves must match position by position, so the same moves in
		/// a different order count as unequal.
		/// </summary>
		public bool Equals(MoveList other)
		{
			if(Object.ReferenceEquals(other,null)){return false;}
			if(Count!=other.Count){return false;}
			if(SideToMove!=other.SideToMove){return false;}
			for(int a=0;a<Count;a++)
			{
				if(this[a]!=other[a]){return false;}
			}
			return true;
		}
	}
}

/*
 * Holds the model behind a board-game clock: a Square coordinate value with cached names, a
 * generic game base that keeps a board, the side to move and a linked list of compact moves, plus
 * per-player times and a unit comparer. ApplyMove asks the subclass for the indexed move, applies
 * it to the board, records it and flips the side to move. TakeBackMove and the history readers
 * undo moves from the end of that list. History, EnumeratePositions and IsRepetition unmake moves
 * on a local board value rather than the field. Square, the game and PlayerClocks save their state
 * under numbered keys in a DictionaryNode via GetNode and read it back with the same keys in
 * SetNode.
 */
using System;
using System.Collections.Generic;
using Common.Support.Formats;
using Move = App.Clock.ActionSequence;
using Displacement = App.Clock.BoardShift;

namespace App.Clock {
	internal struct Square : INodeSlot {
		const int FileKey = 1;
		const int RankKey = 2;
		
		/// <summary>
		/// Name tables are built once by the static constructor, so ToString and the name
		/// properties only index arrays and build no strings.
		/// </summary>
		static readonly string[] fileNames;
		static readonly string[] rankNames;
		static readonly string[,] squareNames;
		
		/// <summary>
		/// Files get letters a to z (26 entries) and ranks get the digits 0 to 99; squareNames
		/// caches every file-rank concatenation, so squareNames[0, 1] is "a1".
		/// </summary>
		static Square() {
			fileNames = new string[26];
			for (int c = 0; c < fileNames.Length; c++) {
				fileNames[c] = ((char)('a' + c)).ToString();
			}
			rankNames = new string[100];
			for (int c = 0; c < rankNames.Length; c++) {
				rankNames[c] = c.ToString();
			}
			squareNames = new string[fileNames.Length, rankNames.Length];
			for (int j = 0; j < fileNames.Length; j++) {
				for (int k = 0; k < rankNames.Length; k++) {
					squareNames[j, k] = fileNames[j] + rankNames[k];
				}
			}
		}
		
		short file;
		short rank;
		public short File {
			get { return file; }
			set { file = value; }
		}
		public short Rank {
			get { return rank; }
			set { rank = value; }
		}
		public Square(int fileIndex, int rankIndex) {
			file = (short)fileIndex;
			rank = (short)rankIndex;
		}
		
		/// <summary>
		/// A square is dark when file plus rank is odd, so (0,0) is light and (1,0) is dark.
		/// </summary>
		public bool IsDark { get { return ((file + rank) % 2) == 1; } }
		public bool IsLight { get { return ((file + rank) % 2) == 0; } }
		
		public static bool operator ==(Square a, Square b) { return a.file == b.file && a.rank == b.rank; }
		public static bool operator !=(Square a, Square b) { return a.file != b.file || !(a.rank == b.rank); }
		/// <summary>
		/// Orders by rank first and file only within a rank, so (5,1) &lt; (0,2) is true even
		/// though its file is larger.
		/// </summary>
		public static bool operator <(Square a, Square b) {
			if (a.rank < b.rank) { return true; }
			if (a.rank == b.rank && a.file < b.file) { return true; }
			return false;
		}
		
		public override bool Equals(object obj) {
			if (obj is Square) {
				Square o = (Square)obj;
				return File == o.file && Rank == o.rank;
			}
			return false;
		}
		
		public override int GetHashCode() {
			return File.GetHashCode() ^ Rank.GetHashCode();
		}
		
		public static bool operator >(Square a, Square b) {
			if (a.rank > b.rank) { return true; }
			if (a.rank == b.rank && a.file > b.file) { return true; }
			return false;
		}
		
		public static Square operator +(Square a, Square b) { return new Square(a.file + b.file, a.rank + b.rank); }
		public static Square operator -(Square a, Square b) { return new Square(a.file - b.file, a.rank - b.rank); }
		
		/// <summary>
		/// Indexes outside the tables throw IndexOutOfRangeException, so File must be 0 to 25.
		/// </summary>
		public string FileLetter { get { return fileNames[File]; } }
		public string RankNumber { get { return rankNames[Rank + 1]; } }
		/// <summary>
		/// Rank is shown one higher than stored, so new Square(0, 0) prints "a1"; Rank + 1 must
		/// stay within 0 to 99.
		/// </summary>
		public override string ToString() { return squareNames[File, Rank + 1]; }
		
		/// <summary>
		/// Both fields are widened to int before saving and narrowed back to short in SetNode.
		/// </summary>
		public IPersistable GetNode() {
			return new DictionaryNode {
				{ FileKey, NodeConverter.ToNode((int)file) },
				{ RankKey, NodeConverter.ToNode((int)rank) },
			};
		}
		/// <summary>
		/// Expects a DictionaryNode holding both FileKey and RankKey, as written by GetNode.
		/// </summary>
		public void SetNode(IPersistable node) {
			DictionaryNode v = NodeConverter.Cast<DictionaryNode>(node);
			file = (short)NodeConverter.GetInt(v[FileKey]);
			rank = (short)NodeConverter.GetInt(v[RankKey]);
		}
	}
	/// <summary>
	/// Subclasses supply the rules, the initial position and the conversion between the compact
	/// TMove form and the ActionSequence form; this base keeps the board, the side to move and the
	/// undo list consistent with each other.
	/// </summary>
	internal abstract class BoardGame2<TBoard, TMove> : IBoardRules<TBoard, TMove>, IGame, INodeSlot where TBoard : struct, IBoardOperations<TMove>, INodeSlot, IEquatable<TBoard> where TMove : struct {
		protected const int BoardKey = 1;
		protected const int PlayerKey = 2;
		protected const int HistoryKey = 3;
		
		public abstract MoveList GetMoveList(PlayerColor movingPlayer, TBoard currentBoard, int moveNumber);
		protected abstract TBoard CreateInitialBoard();
		protected abstract PlayerColor InitialPlayer();
		public abstract void CheckPosition(Displacement displacement, PlayerColor movingPlayer);
		public abstract Move MoveFromBits(PlayerColor movingPlayer, TBoard currentBoard, TMove bitMove);
		public abstract TMove MoveToBits(PlayerColor movingPlayer, TBoard currentBoard, Move move);
		public abstract GameState EvaluateState(TBoard currentBoard, PlayerColor movingPlayer, int moveNumber);
		protected abstract TMove GetBitMove(PlayerColor movingPlayer, TBoard currentBoard, int index);
		
		/// <summary>
		/// Built fresh on each read from the virtual size and shift hooks and the current evaluated
		/// state.
		/// </summary>
		public GameSnapshot Snapshot {
			get { return new GameSnapshot {
				Size = GetSize(), Position = GetShift(), Color = CurrentPlayer, State = State, IsDisplaced = CanPass()
			}; }
		}
		
		/// <summary>
		/// Oldest move first; each entry was applied by the side opposite to the one that follows
		/// it.
		/// </summary>
		LinkedList<TMove> moveHistory = new LinkedList<TMove>();
		
		public virtual bool CanPass() { return false; }
		
		public GameState State { get {
			return EvaluateState(board, player, TotalMoves);
		} }
		
		/// <summary>
		/// Reads counts from a fresh initial board, not from the current board.
		/// </summary>
		public int MoveNumber { get {
			Displacement shift = CreateInitialBoard().GetShift();
			return shift.WhiteCount + shift.BlackCount;
		} }
		
		TBoard board;
		PlayerColor player;
		
		public PlayerColor CurrentPlayer { get { return player; } }
		
		protected virtual Displacement GetShift() { return board.GetShift(); }
		protected virtual Square GetSize() { return board.GetSize(); }
		
		/// <summary>
		/// Returns the state evaluated after the move has been applied.
		/// </summary>
		public GameState ApplyMoveTime(int index, TimeSpan elapsed) {
			ApplyMove(index);
			return State;
		}
		public void ApplyMove(int index) {
			// The subclass resolves the index against the current board and side, so the index
			// must come from the move list for this same position.
			TMove move = GetBitMove(player, board, index);
			board.MakeMove(player, move);
			moveHistory.AddLast(move);
			player = ColorUtil.Opponent(player);
		}
		/// <summary>
		/// Returns a default Move when nothing is recorded. The side is flipped before unmaking
		/// because the last move was made by the opponent of the side now to move.
		/// </summary>
		public Move TakeBackMove() {
			if (!HasHistory) return new Move();
			TMove move = moveHistory.Last.Value;
			moveHistory.RemoveLast();
			player = ColorUtil.Opponent(player);
			board.UnmakeMove(player, move);
			// Converted after unmaking, so the conversion sees the position the move was played
			// from.
			return MoveFromBits(player, board, move);
		}
		public bool HasHistory { get { return moveHistory.Last != null; } }
		public TBoard CurrentBoard { get { return board; } }
		/// <summary>
		/// Works backward from the end of the list on a local copy of the board value, filling the
		/// array from its end so the result runs oldest first; each move is converted in the
		/// position just before it was played.
		/// </summary>
		public Move[] History { get {
			Move[] moves = new Move[moveHistory.Count];
			TBoard b = board;
			PlayerColor c = player;
			int done = 0;
			int count = moveHistory.Count;
			for (var node = moveHistory.Last; node != null; node = node.Previous) { unchecked {
				TMove bitMove = node.Value;
				c = ColorUtil.Opponent(c);
				b.UnmakeMove(c, bitMove);
				moves[count - 1 - done] = MoveFromBits(c, b, bitMove);
				done++;
			} }
			return moves;
		} }
		
		/// <summary>
		/// Replays the moves on a local board from the initial position, converting each one in the
		/// position where it was played, and stores only the compact forms in the list.
		/// </summary>
		public void LoadHistory(Move[] moves) {
			moveHistory.Clear();
			TBoard b = CreateInitialBoard();
			PlayerColor c = InitialPlayer();
			for (int i = 0; i < moves.Length; i++) {
				TMove bitMove = MoveToBits(c, b, moves[i]);
				moveHistory.AddLast(bitMove);
				b.MakeMove(c, bitMove);
				c = ColorUtil.Opponent(c);
			}
		}
		
		/// <summary>
		/// Full move number: 0 recorded plies gives 1, 1 gives 1, 2 gives 2, 3 gives 2.
		/// </summary>
		public int TotalMoves { get { return moveHistory.Count / 2 + 1; } }
		
		/// <summary>
		/// History is cleared because its moves were recorded against the board as it was before
		/// the shift.
		/// </summary>
		public void Shift(Displacement displacement, PlayerColor movingPlayer) {
			moveHistory.Clear();
			board.Shift(displacement);
			player = movingPlayer;
		}
		public MoveList Moves { get { return GetMoveList(player, board, TotalMoves); } }
		public void ClearHistory() {
			moveHistory.Clear();
			board = CreateInitialBoard();
			player = InitialPlayer();
		}
		
		/// <summary>
		/// Lazily yields the current position, unless it equals skipBoard, then each earlier
		/// position paired with the side to move in it, newest first.
		/// </summary>
		protected IEnumerable<KeyValuePair<PlayerColor, TBoard>> EnumeratePositions(TBoard skipBoard) {
			if (!skipBoard.Equals(board)) yield return new KeyValuePair<PlayerColor, TBoard>(player, board);
			TBoard b = board;
			PlayerColor c = ColorUtil.Opponent(player);
			var node = moveHistory.Last;
			while (node != null) { unchecked {
				b.UnmakeMove(c, node.Value);
				yield return new KeyValuePair<PlayerColor, TBoard>(c, b);
				c = ColorUtil.Opponent(c);
				node = node.Previous;
			} }
		}
		/// <summary>
		/// Counts earlier positions only, not the current one, that equal target, and returns true
		/// as soon as the count reaches count; a count of 0 or less never matches and gives false.
		/// </summary>
		protected bool IsRepetition(TBoard target, int count) {
			int a = 0;
			TBoard b = board;
			// Starts with the opponent, who made the last move, so each unmake uses the side that
			// played it.
			PlayerColor c = ColorUtil.Opponent(player);
			var node = moveHistory.Last;
			while (node != null) { unchecked {
				b.UnmakeMove(c, node.Value);
				if (b.Equals(target)) {
					if (++a == count) return true;
				}
				c = ColorUtil.Opponent(c);
				node = node.Previous;
			} }
			return false;
		}
		
		/// <summary>
		/// The board is written whole and the player as an int; the history format is left to the
		/// subclass.
		/// </summary>
		public virtual IPersistable GetNode() {
			return new DictionaryNode {
				{ BoardKey, NodeConverter.ToNode(board) },
				{ PlayerKey, NodeConverter.ToNode((int)player) },
				{ HistoryKey, SerializeHistory(moveHistory) },
			};
		}
		/// <summary>
		/// Reads the keys GetNode writes and restores the history into the existing list.
		/// </summary>
		public virtual void SetNode(IPersistable node) {
			DictionaryNode v = NodeConverter.Cast<DictionaryNode>(node);
			board = NodeConverter.ReadObject<TBoard>(v[BoardKey]);
			player = (PlayerColor)NodeConverter.GetInt(v[PlayerKey]);
			RestoreHistory(moveHistory, NodeConverter.Cast<ListNode>(v[HistoryKey]));
		}
		
		protected abstract ListNode SerializeHistory(LinkedList<TMove> history);
		protected abstract void RestoreHistory(LinkedList<TMove> history, ListNode hist);
	}
	internal abstract class MoveListBoardGame<TBoard, TMove> : BoardGame2<TBoard, TMove> where TBoard : struct, IBoardOperations<TMove>, INodeSlot, IEquatable<TBoard> where TMove : struct, INodeSlot {
		/// <summary>
		/// Writes the history list through NodeConverter, using each move's own node form.
		/// </summary>
		protected override ListNode SerializeHistory(LinkedList<TMove> history) {
			return NodeConverter.ToNode(history);
		}
		/// <summary>
		/// Clears the list before appending, so entries come back in saved order with nothing left
		/// over from before.
		/// </summary>
		protected override void RestoreHistory(LinkedList<TMove> history, ListNode hist) {
			history.Clear();
			TMove b;
			foreach (IPersistable v in hist) {
				b = NodeConverter.ReadObject<TMove>(v);
				history.AddLast(b);
			}
		}
	}
	internal struct PlayerClocks : INodeSlot, IEquatable<PlayerClocks> {
		const int FirstKey = 1;
		const int SecondKey = 2;
		
		TimeSpan firstTime;
		TimeSpan secondTime;
		/// <summary>
		/// Black maps to the first time; any other colour maps to the second.
		/// </summary>
		public TimeSpan this[PlayerColor color] {
			get { return color == PlayerColor.Black ? firstTime : secondTime; }
			set { if (color == PlayerColor.Black) { firstTime = value; } else { secondTime = value; } }
		}
		
		public void Reset() { firstTime = secondTime = new TimeSpan(0); }
		
		public IPersistable GetNode() {
			return new DictionaryNode {
				{ FirstKey, NodeConverter.ToNode(firstTime) },
				{ SecondKey, NodeConverter.ToNode(secondTime) },
			};
		}
		public void SetNode(IPersistable node) {
			DictionaryNode v = NodeConverter.Cast<DictionaryNode>(node);
			firstTime = NodeConverter.GetTimeSpan(v[FirstKey]);
			secondTime = NodeConverter.GetTimeSpan(v[SecondKey]);
		}
		
		/// <summary>
		/// Two clocks are equal only when both stored times match exactly.
		/// </summary>
		public bool Equals(PlayerClocks other) { return firstTime == other.firstTime && secondTime == other.secondTime; }
	}
	/// <summary>
	/// Matches units on kind and colour alone; GetHashCode uses the same two fields, so units that
	/// compare equal also hash equally.
	/// </summary>
	internal class PositionKeyComparer : IEqualityComparer<BoardUnit> {
		public static readonly PositionKeyComparer Instance = new PositionKeyComparer();
		public PositionKeyComparer() { }
		
		public bool Equals(BoardUnit a, BoardUnit b) { return a.Kind == b.Kind && a.Color == b.Color; }
		/// <summary>
		/// Units count as equal with the same kind and colour, whether they have moved or not.
		/// </summary>
		public int GetHashCode(BoardUnit key) { return key.Kind.GetHashCode() ^ key.Color.GetHashCode(); }
	}
}

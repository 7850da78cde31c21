/*
 * Models a checkerboard position as three 32-bit masks: one for each color's pieces and one for
 * kings, with one bit per playable square given by Bitboard32.ToBitIndex. Moves are applied by
 * XOR-ing a delta Bitboard, or by toggling the squares named in an ActionSequence. Because XOR
 * undoes itself, the same delta both makes and unmakes a move. Shift and GetShift convert between
 * these masks and a square-to-unit map. GetNode and SetNode persist the three masks under fixed
 * integer keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Clock;
using BoardGame.Collections;
using Common.Support.Formats;

namespace Checkers {
  /// <summary>Board represented by 3 bitboards (pieces of each color, and kings) of a 32 square checkerboard. </summary>
  /// <remarks>3 Integer with total capacity 96 elements.</remarks>
  struct Bitboard : 
    IBoard<uint, Bitboard>, IBoardOperations<Bitboard>, INodeSlot,
    IEquatable<Bitboard>, ICountable {
    /// <summary>
    /// Keys for the dictionary node written by GetNode and read by SetNode; both methods must use
    /// the same values.
    /// </summary>
    private const int LightKey = 1, DarkKey = 2, KingsKey = 3;
    public uint LightPieces, DarkPieces, Kings;
    
    #region ---- Constructors ---- 
    public Bitboard(uint light = 0, uint dark = 0, uint kings = 0) { LightPieces = light; DarkPieces = dark; Kings = kings; }
    
    #endregion ---- Constructors ---- 
    /// <summary>
    /// Each action toggles bits rather than setting them. Ghost clears or sets MovedPiece at both
    /// From and To. Man and King toggle only From. Wall toggles MovedPiece at From and SecondPiece
    /// at To. Any other kind throws before the remaining actions are applied.
    /// </summary>
    public void ApplyMove(ActionSequence sequence) {
      foreach (BoardAction action in sequence)
        switch (action.Kind) {
          case PieceType.Ghost: TogglePiece(action.MovedPiece, action.From); TogglePiece(action.MovedPiece, action.To); break;
          case PieceType.Man: TogglePiece(action.MovedPiece, action.From); break;
          case PieceType.King: TogglePiece(action.MovedPiece, action.From); break;
          case PieceType.Wall: TogglePiece(action.MovedPiece, action.From); TogglePiece(action.SecondPiece, action.To); break;
          default: throw new Exception("Unsupported BoardAction");
      }
    }
    /// <summary>
    /// XOR with a delta is its own inverse: LightPieces 0b0011 toggled with 0b0110 gives 0b0101,
    /// and toggling again returns 0b0011.
    /// </summary>
    public void ToggleWith(Bitboard other) {
      LightPieces ^= other.LightPieces;
      DarkPieces ^= other.DarkPieces;
      Kings ^= other.Kings;
    }
    /// <summary>
    /// Reports king bits that sit on squares with no piece of either color; the exception is caught
    /// in the same method, so callers never see it.
    /// </summary>
    private void CheckKings() {
      try {
        // for debug only
        if ((~(LightPieces | DarkPieces) & Kings) != 0)
          throw new ArgumentException("incorrect king");
      } catch { }

    }

    #region ---- interface IBoardOperations ----

    /// <summary>
    /// MakeMove and UnmakeMove both XOR the same delta, so calling one after the other restores the
    /// board; the color argument is not used.
    /// </summary>
    public void MakeMove(PlayerColor color, Bitboard delta) { ToggleWith(delta); }
    public void UnmakeMove(PlayerColor color, Bitboard delta) { ToggleWith(delta); }
    #endregion ---- interface IBoardOperations ----

    #region ---- (override of) System.Object ----
    /// <summary>
    /// Equality compares all three masks through Equals(Bitboard), so positions differing only in
    /// king bits are unequal.
    /// </summary>
    public static bool operator ==(Bitboard left, Bitboard right) { return left.Equals(right); }
    public static bool operator !=(Bitboard left, Bitboard right) { return !(left == right); }
    public override bool Equals(object obj) {
      if (obj is Bitboard) {Bitboard other = (Bitboard)obj; return this == other; }
      return false;
    }
    /// <summary>
    /// Uses the same HashBits call as GetHash, so both hashes agree for equal boards.
    /// </summary>
    public override int GetHashCode() { return Bitboard32.HashBits(LightPieces, DarkPieces, Kings); }
    #endregion ---- (override of) System.Object ----

    #region ---- interface ICountable ----

    public int GetHash() { return Bitboard32.HashBits(LightPieces, DarkPieces, Kings); }

    #endregion ---- interface ICountable ----


    #region public member (helper)

    public uint GetKingSquares(PlayerColor color) { return GetPieces(color) & Kings; }
    /// <summary>
    /// Kings is not consulted; any square without a light or dark bit counts as empty.
    /// </summary>
    public uint EmptySquares { get { return ~(LightPieces | DarkPieces); } }
    public uint OccupiedSquares { get { return LightPieces | DarkPieces; } }
    public void Clear() { LightPieces = 0; DarkPieces = 0; Kings = 0; }
    public uint GetMovableSquares(PlayerColor color) { return GetPieces(color) & ~Kings; }

    #endregion

    /// <summary>
    /// Black maps to LightPieces and White to DarkPieces, matching GetPieces; any other color
    /// throws. TogglePieces flips bits, while AddPieces only sets them.
    /// </summary>
    void TogglePieces(PlayerColor color, uint mask) {
      switch (color) {
        case PlayerColor.Black: LightPieces ^= mask; break;
        case PlayerColor.White: DarkPieces ^= mask; break;
        default: throw new ArgumentException("color");
      }
    }
    void AddPieces(PlayerColor color, uint mask) {
      switch (color) {
        case PlayerColor.Black: LightPieces |= mask; break;
        case PlayerColor.White: DarkPieces |= mask; break;
        default: throw new ArgumentException("color");
      }
    }

    #region ---- interface IBoardOperations (shift) ----

    /// <summary>
    /// The board is cleared first, so the result holds only the units in the shift. A unit whose
    /// Kind is East also gets its king bit set.
    /// </summary>
    public void Shift(BoardShift shift) {
      this.Clear();
      foreach (KeyValuePair<Square, BoardUnit> entry in shift) {
        Square square = entry.Key;
        BoardUnit unit = entry.Value;
        uint bit = 1u << Bitboard32.ToBitIndex(square);
        this.AddPieces(unit.Color, bit);
        if (unit.Kind == Direction.East)
          this.Kings |= bit;
      }
    }
    /// <summary>
    /// Visits only one parity of square per rank: file = 2*column + (rank &amp; 1). For example,
    /// rank 1 with column 2 gives file 5. Kings become kind East and other pieces NorthEast, so
    /// Shift restores the king bits.
    /// </summary>
    public BoardShift GetShift() {
      BoardShift shift = new BoardShift();
      Square square = new Square();
      Square size = GetSize();
      for (square.Rank = 0; square.Rank < size.Rank; square.Rank++)
        for (int column = 0; column < (size.File >> 1); column++) {
          square.File = (short)((column << 1) + (square.Rank & 1));
          uint bit = 1u << Bitboard32.ToBitIndex(square);
          Direction kind = (this.Kings & bit) != 0 ? Direction.East : Direction.NorthEast;
          if ((this.LightPieces & bit) != 0)
            shift.Place(square, new BoardUnit(PlayerColor.Black, kind, false));
          else if ((this.DarkPieces & bit) != 0)
            shift.Place(square, new BoardUnit(PlayerColor.White, kind, false));
        }
      return shift;
    }

    #endregion ---- interface IBoardOperations (shift) ----

    #region ---- private ----
    /// <summary>
    /// Toggles the color bit and, for kind East, the king bit too, so applying it twice leaves the
    /// board unchanged.
    /// </summary>
    private void TogglePiece(BoardUnit unit, Square square) {
      this.TogglePieces(unit.Color, 1u << Bitboard32.ToBitIndex(square));
      if (unit.Kind == Direction.East)
        this.Kings ^= 1u << Bitboard32.ToBitIndex(square);
    }
    #endregion private ---- 

    /// <summary>
    /// Any color other than Black reads or writes DarkPieces, whereas TogglePieces throws for such
    /// colors.
    /// </summary>
    public uint GetPieces(PlayerColor color) { return color == PlayerColor.Black ? LightPieces : DarkPieces; }
    public void SetPieces(PlayerColor color, uint pieces) { if (color == PlayerColor.Black) LightPieces = pieces; else DarkPieces = pieces; }

    uint IBoard<uint, Bitboard>.GetKingSquares(PlayerColor color) { return GetKingSquares(color); }

    public uint GetKingSquares() { return Kings; }

    public void SetKings(uint kings) { Kings = kings; }

    /// <summary>
    /// Performs the same XOR as ToggleWith; FlipWith just forwards here.
    /// </summary>
    public void UndoMove(Bitboard delta) {
      LightPieces ^= delta.LightPieces; DarkPieces ^= delta.DarkPieces; Kings ^= delta.Kings;
    }

    public void FlipWith(Bitboard delta) { UndoMove(delta); }

    public Square GetSize() { return Bitboard32.CreateDefaultSize(); }

    public bool HasBlackPieces { get { return LightPieces != 0; } }
    public bool HasWhitePieces { get { return DarkPieces != 0; } }

    public string Notation { get { return ToString(); } }
    /// <summary>
    /// Prints the top rank first, with each row prefixed by its rank number. Light pieces print as
    /// w or W and dark pieces as b or B, with uppercase for kings. On odd ranks the square is at
    /// file column*2 and is printed after a dot; on even ranks it is at column*2+1 and printed
    /// before one.
    /// </summary>
    public override string ToString() {
      Square size = Bitboard32.CreateDefaultSize();
      StringBuilder text = new StringBuilder();
      for (int rank = size.Rank - 1; rank >= 0; rank--) {
        text.Append(rank).Append('|');
        for (short column = 0; column < size.File / 2; column++) {
          Square square = new Square((rank & 1) == 1 ? column * 2 : column * 2 + 1, rank);
          bool light = ((LightPieces >> Bitboard32.ToBitIndex(square)) & 1) != 0;
          bool dark = ((DarkPieces >> Bitboard32.ToBitIndex(square)) & 1) != 0;
          bool king = ((Kings >> Bitboard32.ToBitIndex(square)) & 1) != 0;
          string cell = ".";
          if (light)
            cell = king ? "W" : "w";
          else if (dark)
            cell = king ? "B" : "b";
          if ((rank & 1) == 1)
            text.Append(".").Append(cell);
          else
            text.Append(cell).Append(".");
        }
        text.Append("\r\n");
      }
      text.Append("  ");
      // Adds one letter per file starting at 'A' (code 65).
      for (int file = 0; file < size.File; file++)
        text.Append((char)(65 + file));
      return text.ToString();
    }

    public bool Equals(Bitboard other) {
      return LightPieces == other.LightPieces && DarkPieces == other.DarkPieces && Kings == other.Kings;
    }

    #region ---- interface INodeSlot ----

    /// <summary>
    /// Each mask is stored separately through Bitboard32.ToNode, so SetNode can read it back under
    /// the same key.
    /// </summary>
    public IPersistable GetNode() { return new DictionaryNode { { LightKey, Bitboard32.ToNode(LightPieces) }, { DarkKey, Bitboard32.ToNode(DarkPieces) },
    { KingsKey, Bitboard32.ToNode(Kings) }, }; }
    /// <summary>
    /// Overwrites all three masks from the node's entries for LightKey, DarkKey and KingsKey.
    /// </summary>
    public void SetNode(IPersistable node) {
      var dictionary = NodeConverter.Cast<DictionaryNode>(node);
      LightPieces = Bitboard32.FromNode(dictionary[LightKey]); DarkPieces = Bitboard32.FromNode(dictionary[DarkKey]); Kings = Bitboard32.FromNode(dictionary[KingsKey]);
    }


    #endregion ---- interface INodeSlot ----

  }
}

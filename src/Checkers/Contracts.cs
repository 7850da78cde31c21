namespace Checkers {
using App.Clock;

/// <summary>
/// A board kept as bit masks: one mask per side and one for kings. A move is itself a board whose
/// set bits are toggled on the position, so making and undoing a move are the same operation.
/// </summary>
internal interface IBoard<TBits, TBoard> : IBoardOperations<TBoard> {
    TBits GetPieces(PlayerColor color);
    void SetPieces(PlayerColor color, TBits pieces);
    TBits GetKingSquares(PlayerColor color);
    TBits GetKingSquares();
    void SetKings(TBits kings);
    void UndoMove(TBoard delta);
    /// <summary>
    /// Squares holding no piece of either side.
    /// </summary>
    TBits EmptySquares { get; }
    /// <summary>
    /// Squares holding a man (not a king) of the given side.
    /// </summary>
    TBits GetMovableSquares(PlayerColor color);
    /// <summary>
    /// True while the side PlayerColor.Black still has pieces.
    /// </summary>
    bool HasBlackPieces { get; }
    /// <summary>
    /// True while the side PlayerColor.White still has pieces.
    /// </summary>
    bool HasWhitePieces { get; }
    void ApplyMove(ActionSequence sequence);
}

/// <summary>
/// One variant of the game: its first position, who moves first and how moves are generated.
/// </summary>
internal interface IRuleSet<TBoard, TBits> {
    bool IsCaptureMandatory { get; }
    TBoard CreateInitialBoard();
    PlayerColor FirstPlayer { get; }
    /// <summary>
    /// Hands every legal move of color to collection, always in the same order for the same
    /// position.
    /// </summary>
    void GenerateMoves<TCollection>(PlayerColor color, TBoard board, ref TCollection collection)
        where TCollection : IBoardFiller<TBoard, TBits>;
}

/// <summary>
/// Receives generated moves: a man's step, a king's step, or a finished capture path whose
/// steps are boards toggled one after another onto board.
/// </summary>
internal interface IBoardFiller<TBoard, TBits> {
    void RecordStep(PlayerColor player, TBits from, TBits to, bool promote);
    void RecordKingStep(PlayerColor player, TBits from, TBits to);
    void RecordCapture(PlayerColor player, TBoard board, ref BoardGame.Collections.MoveList<TBoard> path);
}

/// <summary>
/// Combines two masks into a third (a continuation test of a capture).
/// </summary>
internal interface IBitwiseCombiner<T> {
    T CombineWith(T targets, T empty);
}

/// <summary>
/// One diagonal direction: ShiftUp moves every square one step along it, ShiftDown one step back.
/// Squares leaving the board are dropped.
/// </summary>
internal interface ILayerShifter<T> {
    T ShiftUp(T squares);
    T ShiftDown(T squares);
}

/// <summary>
/// The four diagonal directions, each shifting up in the direction it is named after.
/// </summary>
internal interface IBoardPlanes<T> {
    ILayerShifter<T> JumpNorthWest { get; }
    ILayerShifter<T> JumpNorthEast { get; }
    ILayerShifter<T> JumpSouthWest { get; }
    ILayerShifter<T> JumpSouthEast { get; }
}

/// <summary>
/// The two diagonal directions in which one side's men move.
/// </summary>
internal interface IPlanePair<T> {
    ILayerShifter<T> LowerPlane { get; }
    ILayerShifter<T> UpperPlane { get; }
}
}

namespace Checkers {
using App.Clock;

/// <summary>
/// Scores a position for GameSearch by material alone, from the view of PlayerColor.Black as the
/// search expects: a man counts ManValue and a king KingValue. In giveaway checkers having less
/// material is better, so the score changes sign.
/// </summary>
internal sealed class MaterialEvaluator : ISearchEngine<Bitboard, Bitboard> {
    private const int ManValue = 100, KingValue = 140;
    private readonly int sign;

    public MaterialEvaluator(bool giveaway) {
        sign = giveaway ? -1 : 1;
    }

    public short Evaluate(PlayerColor color, Bitboard board, Bitboard lastMove) {
        return (short)(sign * (Material(board, PlayerColor.Black) - Material(board, PlayerColor.White)));
    }

    /// <summary>
    /// Taken off a won score for each ply between the root and the win, so a nearer win scores
    /// higher.
    /// </summary>
    public int PlyPenalty { get { return 1; } }

    /// <summary>
    /// Depth left for the position reached by a move, color being the side to move there. A
    /// forced move (the only one) costs no depth, and at the horizon a capture still open is
    /// played out (quiescence); the search caps both extensions.
    /// </summary>
    public int GetNextDepth(int depth, PlayerColor color, ref Bitboard board, bool singleMove, short alpha) {
        if (singleMove)
            return depth;
        if (depth > 1)
            return depth - 1;
        return AmericanCheckersRules.Jumpers(color, board) != 0 ? 1 : 0;
    }

    private static int Material(Bitboard board, PlayerColor color) {
        return ManValue * BitUtils.CountBits(board.GetMovableSquares(color)) + KingValue * BitUtils.CountBits(board.GetKingSquares(color));
    }
}
}

namespace Checkers {
using App.Clock;
using BoardGame.Collections;

/// <summary>
/// American checkers (English draughts) on Bitboard. Each side has 12 men on its first three
/// ranks: PlayerColor.Black (the light side) on ranks 1-3 moving up, PlayerColor.White (the dark
/// side) on ranks 6-8 moving down, and the dark side moves first. Men step and capture one square
/// diagonally forward, kings one square along any diagonal. Capturing is mandatory and a capture
/// goes on while the capturing piece can jump again; a man that reaches the far rank is crowned
/// and its move ends there.
/// </summary>
internal struct AmericanCheckersRules : IRuleSet<Bitboard, uint> {
    /// <summary>
    /// Bit index is 4 * rank + file / 2, so each rank holds four bits.
    /// </summary>
    private const uint LightMen = 0x00000FFF, DarkMen = 0xFFF00000;
    private const uint TopRank = 0xF0000000, BottomRank = 0x0000000F;

    public bool IsCaptureMandatory { get { return true; } }

    public PlayerColor FirstPlayer { get { return PlayerColor.White; } }

    public Bitboard CreateInitialBoard() {
        return new Bitboard(LightMen, DarkMen);
    }

    /// <summary>
    /// With a capture on the board only captures are generated, piece by piece from the lowest
    /// square; otherwise the men's steps and then the kings' steps.
    /// </summary>
    public void GenerateMoves<TCollection>(PlayerColor color, Bitboard board, ref TCollection collection)
        where TCollection : IBoardFiller<Bitboard, uint> {
        uint kings = board.GetKingSquares(color);
        uint jumpers = Jumpers(color, board);

        if (jumpers == 0) {
            SlidingMoveGenerator.AddVerticalAttacks(color, DiagonalPair.Up, DiagonalPair.Down, board, PromotionSquares(color), ref collection);
            for (; kings != 0; kings &= kings - 1) {
                uint king = BitUtils.LowestSetBit(kings);
                foreach (ILayerShifter<uint> direction in Diagonals.Directions) {
                    uint target = SlidingMoveGenerator.ApplyForwardMask(direction, king, board.EmptySquares);
                    if (target != 0)
                        collection.RecordKingStep(color, king, target);
                }
            }
            return;
        }

        for (; jumpers != 0; jumpers &= jumpers - 1)
            AddCaptures(color, BitUtils.LowestSetBit(jumpers), board, ref collection);
    }

    /// <summary>
    /// The pieces of color that can jump an opponent's piece: men along their two forward
    /// diagonals, kings along all four.
    /// </summary>
    public static uint Jumpers(PlayerColor color, Bitboard board) {
        DiagonalPair forward = Forward(color);
        uint opponents = board.GetPieces(ColorUtil.Opponent(color));
        uint empty = board.EmptySquares;
        uint jumpers = 0;
        foreach (ILayerShifter<uint> direction in Diagonals.Directions) {
            uint movers = direction == forward.LowerPlane || direction == forward.UpperPlane ? board.GetPieces(color) : board.GetKingSquares(color);
            jumpers |= SlidingMoveGenerator.ApplyBackwardMask(direction, movers, opponents & direction.ShiftDown(empty));
        }
        return jumpers;
    }

    /// <summary>
    /// Every capture path of one piece. Each unfinished path is taken up again from its landing
    /// square; the pieces it has taken stay on the board as blockers and cannot be taken twice.
    /// </summary>
    private static void AddCaptures<TCollection>(PlayerColor color, uint piece, Bitboard board, ref TCollection collection)
        where TCollection : IBoardFiller<Bitboard, uint> {
        PlayerColor opponent = ColorUtil.Opponent(color);
        bool king = (board.GetKingSquares(color) & piece) != 0;
        DiagonalPair forward = Forward(color);
        var continuation = new VerticalMoveFunctor<DiagonalPair>(forward);
        uint promotion = PromotionSquares(color);
        uint opponents = board.GetPieces(opponent);
        uint opponentKings = board.GetKingSquares(opponent);
        uint empty = board.EmptySquares;
        var path = MoveList<Bitboard>.Create();
        var coder = MoveSequenceCoder<Bitboard>.Create();

        try {
            while (true) {
                if (king) {
                    SlidingMoveGenerator.AddSquareRayMovesToEdge(Diagonals.Instance, color, piece, opponents, opponentKings, empty, board, ref path, ref coder, ref collection);
                } else {
                    SlidingMoveGenerator.AddRayMovesWithMask(forward.LowerPlane, color, piece, opponents, opponentKings, empty, promotion, board, continuation, ref path, ref coder, ref collection);
                    SlidingMoveGenerator.AddRayMovesWithMask(forward.UpperPlane, color, piece, opponents, opponentKings, empty, promotion, board, continuation, ref path, ref coder, ref collection);
                }

                if (coder.IsEmpty())
                    break;

                coder.Decode(ref path);
                Bitboard current = SlidingMoveGenerator.ApplyMoves(board, ref path);
                piece = SlidingMoveGenerator.GetOverlap(current, ref path, color);
                empty = current.EmptySquares & ~SlidingMoveGenerator.GetDifference(current, board, opponent);
                opponents = current.GetPieces(opponent);
                opponentKings = current.GetKingSquares(opponent);
            }
        } finally {
            path.Dispose();
            coder.Dispose();
        }
    }

    private static DiagonalPair Forward(PlayerColor color) {
        return color == PlayerColor.Black ? DiagonalPair.Up : DiagonalPair.Down;
    }

    private static uint PromotionSquares(PlayerColor color) {
        return color == PlayerColor.Black ? TopRank : BottomRank;
    }
}
}

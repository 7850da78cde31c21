/*
 * Generates checkers moves on uint bitboards, where each bit is a square and mover types shift a
 * whole mask at once with ShiftUp and ShiftDown. Small mask helpers (single steps, jumped squares,
 * ray walks) feed per-direction capture builders. Each builder pushes a board holding the move's
 * squares onto a shared MoveList. It then either hands the list to a MoveSequenceCoder when a
 * landing square can capture again, or reports it to the collection as a finished capture.
 * EnumerateRayMoves drains the coder to follow capture chains and AddPieceMoves runs it per piece,
 * while AddVerticalAttacks and AddSquareAttacks report non-capturing steps.
 */
namespace Checkers {
using App.Clock;
using DirectionHelper = App.Clock.ColorUtil;
using BoardGame.Collections;
using System;
internal static class SlidingMoveGenerator {
    /// <summary>
    /// Moves every square of squares one ShiftUp step and keeps only those landing in mask. The
    /// capture builders call it with the jumped squares and the passable mask to get landing
    /// squares. AddVerticalAttacks calls it with one piece and the empty squares to get that
    /// piece's step targets.
    /// </summary>
    public static uint ApplyForwardMask<TMover>(TMover mover, uint squares, uint mask)
        where TMover : ILayerShifter<uint> {
        return mover.ShiftUp(squares) & mask;
    }
    /// <summary>
    /// Keeps the squares of mask that are ShiftDown of some square in squares. The argument order
    /// is mask first, the reverse of ApplyForwardMask.
    /// </summary>
    public static uint ApplyBackwardMask<TMover>(TMover mover, uint mask, uint squares)
        where TMover : ILayerShifter<uint> {
        return mask & mover.ShiftDown(squares);
    }
    /// <summary>
    /// Union of ApplyForwardMask over the pair's lower and upper planes, so a square qualifies if
    /// either plane's step lands it in mask.
    /// </summary>
    public static uint ApplyVerticalForwardMask<TVerticalMover>(TVerticalMover mover, uint squares, uint mask)
        where TVerticalMover : IPlanePair<uint> {
        return ApplyForwardMask(mover.LowerPlane, squares, mask) | ApplyForwardMask(mover.UpperPlane, squares, mask);
    }
    /// <summary>
    /// Same as ApplyVerticalForwardMask but built on ApplyBackwardMask, so a mask square survives
    /// if it qualifies on either plane.
    /// </summary>
    public static uint ApplyVerticalBackwardMask<TVerticalMover>(TVerticalMover mover, uint mask, uint squares)
        where TVerticalMover : IPlanePair<uint> {
        return ApplyBackwardMask(mover.LowerPlane, mask, squares) | ApplyBackwardMask(mover.UpperPlane, mask, squares);
    }
    /// <summary>
    /// Four-diagonal version of ApplyBackwardMask; a mask square is kept if it qualifies on any
    /// diagonal.
    /// </summary>
    public static uint ApplySquareBackwardMask<TSquareMover>(TSquareMover mover, uint mask, uint squares)
        where TSquareMover : IBoardPlanes<uint> {
        return ApplyBackwardMask(mover.JumpNorthWest, mask, squares) | ApplyBackwardMask(mover.JumpNorthEast, mask, squares) | ApplyBackwardMask(mover.JumpSouthWest, mask, squares) | ApplyBackwardMask(mover.JumpSouthEast, mask, squares);
    }
    /// <summary>
    /// Keeps mask squares that are one ShiftDown from a near square and also two ShiftDowns from a
    /// far square; both conditions must hold for the same square.
    /// </summary>
    public static uint ApplyForwardRay<TMover>(TMover mover, uint mask, uint near, uint far)
        where TMover : ILayerShifter<uint> {
        return mask & mover.ShiftDown(near) & mover.ShiftDown(mover.ShiftDown(far));
    }
    /// <summary>
    /// OR of ApplyForwardRay over both planes.
    /// </summary>
    public static uint ApplyVerticalForwardRay<TVerticalMover>(TVerticalMover mover, uint mask, uint near, uint far)
        where TVerticalMover : IPlanePair<uint> {
        return ApplyForwardRay(mover.LowerPlane, mask, near, far) | ApplyForwardRay(mover.UpperPlane, mask, near, far);
    }
    /// <summary>
    /// OR of ApplyForwardRay over the four diagonals.
    /// </summary>
    public static uint ApplySquareForwardRay<TSquareMover>(TSquareMover mover, uint mask, uint near, uint far)
        where TSquareMover : IBoardPlanes<uint> {
        return ApplyForwardRay(mover.JumpNorthWest, mask, near, far) | ApplyForwardRay(mover.JumpNorthEast, mask, near, far) | ApplyForwardRay(mover.JumpSouthWest, mask, near, far) | ApplyForwardRay(mover.JumpSouthEast, mask, near, far);
    }
    /// <summary>
    /// Walks near and far one ShiftDown step per pass, since the shifts accumulate in the locals.
    /// On each pass it adds every source that lies in the shifted near and also one more ShiftDown
    /// from the shifted far. So on the k-th pass, near has been shifted k times and far has been
    /// shifted k+1 times.
    /// </summary>
    public static uint CollectBackwardRay<TMover>(TMover mover, uint sources, uint near, uint far)
        where TMover : ILayerShifter<uint> {
        uint result = 0;

        // After each pass the sources are cut down to those inside the shifted far, and the loop
        // ends once none remain. A zero sources argument returns 0 without any shifting.
        for (; sources != 0; sources &= far) {
            near = mover.ShiftDown(near);
            far = mover.ShiftDown(far);
            result |= sources & near & mover.ShiftDown(far);
        }

        return result;
    }
    /// <summary>
    /// OR of CollectBackwardRay over the four diagonals, each direction starting from the same
    /// unshifted near and far.
    /// </summary>
    public static uint CollectSquareBackwardRay<TSquareMover>(TSquareMover mover, uint sources, uint near, uint far)
        where TSquareMover : IBoardPlanes<uint> {
        return CollectBackwardRay(mover.JumpNorthWest, sources, near, far) | CollectBackwardRay(mover.JumpNorthEast, sources, near, far) | CollectBackwardRay(mover.JumpSouthWest, sources, near, far) | CollectBackwardRay(mover.JumpSouthEast, sources, near, far);
    }
    /// <summary>
    /// Walks ShiftUp from start one step at a time through empty squares and returns every empty
    /// square reached, not start itself. Example: if start is followed by three empty squares and
    /// then an occupied one, the result holds exactly those three. Walks from a multi-bit start
    /// advance together.
    /// </summary>
    public static uint FillForwardRay<TMover>(TMover mover, uint start, uint empty)
        where TMover : ILayerShifter<uint> {
        uint result = 0;

        while (true) {
            // Masking before the zero test drops the blocking square, so the first non-empty
            // square along the ray is never part of the result.
            start = mover.ShiftUp(start) & empty;

            if (start == 0)
                return result;

            result |= start;
        }
    }
    /// <summary>
    /// Union of FillForwardRay over the four diagonals from the same start and empty masks.
    /// </summary>
    public static uint FillSquareForwardRay<TSquareMover>(TSquareMover mover, uint start, uint empty)
        where TSquareMover : IBoardPlanes<uint> {
        return FillForwardRay(mover.JumpNorthWest, start, empty) | FillForwardRay(mover.JumpNorthEast, start, empty) | FillForwardRay(mover.JumpSouthWest, start, empty) | FillForwardRay(mover.JumpSouthEast, start, empty);
    }
    /// <summary>
    /// On each ShiftUp walk from start, collects the targets it meets that are ShiftDown of an
    /// empty square; reachableTargets is computed once before the walk. AddMovesFromRays uses the
    /// result, with a king as start and the opponents as targets, as its captured squares.
    /// </summary>
    public static uint FillBackwardRay<TMover>(TMover mover, uint start, uint targets, uint empty)
        where TMover : ILayerShifter<uint> {
        uint result = 0;
        uint reachableTargets = mover.ShiftDown(empty) & targets;

        // Each walked square is tested against reachableTargets before the empty mask is applied.
        // So the first occupied square reached is still checked, and the walk then stops there;
        // only empty squares let it go on.
        for (uint current = start; current != 0; current &= empty) {
            current = mover.ShiftUp(current);
            result |= current & reachableTargets;
        }

        return result;
    }
    public static uint FillSquareBackwardRay<TSquareMover>(TSquareMover mover, uint start, uint targets, uint empty)
        where TSquareMover : IBoardPlanes<uint> {
        return FillBackwardRay(mover.JumpNorthWest, start, targets, empty) | FillBackwardRay(mover.JumpNorthEast, start, targets, empty) | FillBackwardRay(mover.JumpSouthWest, start, targets, empty) | FillBackwardRay(mover.JumpSouthEast, start, targets, empty);
    }
    /// <summary>
    /// Returns the target squares that are one ShiftUp from a piece and one ShiftDown from an empty
    /// square; the short-jump builders use this as the jumped squares. Because the result is a
    /// subset of targets, the later opponents ^ captured removes exactly these squares.
    /// </summary>
    public static uint ApplyMidMask<TMover>(TMover mover, uint pieces, uint targets, uint empty)
        where TMover : ILayerShifter<uint> {
        return mover.ShiftUp(pieces) & targets & mover.ShiftDown(empty);
    }
    public static uint ApplySquareMidMask<TSquareMover>(TSquareMover mover, uint pieces, uint targets, uint empty)
        where TSquareMover : IBoardPlanes<uint> {
        return ApplyMidMask(mover.JumpNorthWest, pieces, targets, empty) | ApplyMidMask(mover.JumpNorthEast, pieces, targets, empty) | ApplyMidMask(mover.JumpSouthWest, pieces, targets, empty) | ApplyMidMask(mover.JumpSouthEast, pieces, targets, empty);
    }
    /// <summary>
    /// Returns the empty squares that are ShiftDown of a target which is itself ShiftDown of an
    /// empty square. Through SquareMoveFunctor and VerticalMoveFunctor it receives the remaining
    /// opponents and the passable squares. The builders intersect its result with their landing
    /// squares to decide whether a jump goes on.
    /// </summary>
    public static uint ApplyDoubleShiftMask<TMover>(TMover mover, uint targets, uint empty)
        where TMover : ILayerShifter<uint> {
        return mover.ShiftDown(targets & mover.ShiftDown(empty)) & empty;
    }
    /// <summary>
    /// OR of ApplyDoubleShiftMask over the four diagonals.
    /// </summary>
    public static uint ApplySquareDoubleShiftMask<TSquareMover>(TSquareMover mover, uint targets, uint empty)
        where TSquareMover : IBoardPlanes<uint> {
        return ApplyDoubleShiftMask(mover.JumpNorthWest, targets, empty) | ApplyDoubleShiftMask(mover.JumpNorthEast, targets, empty) | ApplyDoubleShiftMask(mover.JumpSouthWest, targets, empty) | ApplyDoubleShiftMask(mover.JumpSouthEast, targets, empty);
    }
    /// <summary>
    /// OR of ApplyDoubleShiftMask over the lower and upper planes.
    /// </summary>
    public static uint ApplyVerticalDoubleShiftMask<TVerticalMover>(TVerticalMover mover, uint targets, uint empty)
        where TVerticalMover : IPlanePair<uint> {
        return ApplyDoubleShiftMask(mover.LowerPlane, targets, empty) | ApplyDoubleShiftMask(mover.UpperPlane, targets, empty);
    }
    /// <summary>
    /// Builds the short jump in one direction for all pieces at once. When any landing lies on a
    /// promotion square, the move is encoded with that square added to the kings. Otherwise the
    /// move goes to the coder if the combiner finds another capture from a landing, or to the
    /// collection as a finished capture.
    /// </summary>
    public static void AddRayMoves<TMoveCollection, TMover, TVulnerabledPositionsFunctor, TBoard>(TMover mover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, uint promotionSquares, TBoard board, TVulnerabledPositionsFunctor vulnerable, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TMover : ILayerShifter<uint>
        where TVulnerabledPositionsFunctor : IBitwiseCombiner<uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        // The opponent squares jumped. Zero means no capture in this direction.
        uint captured = ApplyMidMask(mover, pieces, opponents, empty);

        if (captured == 0)
            return;

        // Captured kings stay in the new board's king mask in every branch below.
        uint capturedKings = captured & kings;
        // Captured squares count as passable for the landing step and the continuation test, so a
        // jumped piece does not block. remaining drops them from the opponents: with opponents
        // 0b0110 and captured 0b0100, remaining is 0b0010.
        uint positionsMask = empty | captured;
        uint remaining = opponents ^ captured;
        uint validMoves = ApplyForwardMask(mover, captured, positionsMask);

        if ((validMoves & promotionSquares) != 0) {
            var newBoard = new TBoard();
            newBoard.SetPieces(color, pieces | validMoves);
            // & binds tighter than |, so this is capturedKings | (validMoves & promotionSquares):
            // only landings on promotion squares are added.
            newBoard.SetKings(capturedKings | validMoves & promotionSquares);
            newBoard.SetPieces(DirectionHelper.Opponent(color), captured);
            // The list works as a stack: the board is pushed, the whole sequence is passed on,
            // then popped so the next direction sees the list unchanged.
            moves.Add(newBoard);
            coder.Encode(ref moves);
            moves.RemoveLast();
        } else {
            // Nonzero when some landing square is among the squares the combiner finds from the
            // remaining opponents through the passable squares.
            uint possibleMoves = validMoves & vulnerable.CombineWith(remaining, positionsMask);

            var newBoard = new TBoard();
            newBoard.SetPieces(color, pieces | validMoves);
            newBoard.SetKings(capturedKings);
            newBoard.SetPieces(DirectionHelper.Opponent(color), captured);

            if (possibleMoves != 0) {
                moves.Add(newBoard);
                coder.Encode(ref moves);
                moves.RemoveLast();
            } else {
                moves.Add(newBoard);
                // A finished capture is reported with the original board and the full list,
                // including the step just pushed.
                collection.RecordCapture(color, board, ref moves);
                moves.RemoveLast();
            }
        }
    }
    /// <summary>
    /// Runs AddRayMoves over the four diagonals in the order NW, NE, SW, SE, all sharing one
    /// SquareMoveFunctor and writing to the same list, coder and collection.
    /// </summary>
    public static void AddSquareRayMoves<TSquareMover, TMoveCollection, TBoard>(TSquareMover squareMover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, uint promotionSquares, TBoard board, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TSquareMover : IBoardPlanes<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        var combiner = new SquareMoveFunctor<TSquareMover>(squareMover);

        AddRayMoves(squareMover.JumpNorthWest, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMoves(squareMover.JumpNorthEast, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMoves(squareMover.JumpSouthWest, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMoves(squareMover.JumpSouthEast, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
    }
    /// <summary>
    /// Same as AddSquareRayMoves, but over the lower and upper planes, with a VerticalMoveFunctor
    /// as the continuation test.
    /// </summary>
    public static void AddVerticalRayMoves<TVerticalMover, TMoveCollection, TBoard>(TVerticalMover verticalMover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, uint promotionSquares, TBoard board, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TVerticalMover : IPlanePair<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        var combiner = new VerticalMoveFunctor<TVerticalMover>(verticalMover);

        AddRayMoves(verticalMover.LowerPlane, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMoves(verticalMover.UpperPlane, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
    }
    /// <summary>
    /// Like AddRayMoves, but promotion is decided after the continuation test. A continuing jump
    /// keeps only the captured kings, and the landing is crowned only when no further capture
    /// follows. Reaching a promotion square therefore does not by itself send the move to the
    /// coder.
    /// </summary>
    public static void AddRayMovesWithMask<TMoveCollection, TMover, TVulnerabledPositionsFunctor, TBoard>(TMover mover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, uint promotionSquares, TBoard board, TVulnerabledPositionsFunctor vulnerable, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TMover : ILayerShifter<uint>
        where TVulnerabledPositionsFunctor : IBitwiseCombiner<uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() { 
        uint captured = ApplyMidMask(mover, pieces, opponents, empty);

        if (captured == 0)
            return;

        uint capturedKings = captured & kings;
        uint positionsMask = empty | captured;
        uint remaining = opponents ^ captured;
        uint finalValidMoves = ApplyForwardMask(mover, captured, positionsMask);
        uint continuations = finalValidMoves & vulnerable.CombineWith(remaining, positionsMask);
        var newBoard = new TBoard();
        newBoard.SetPieces(color, pieces | finalValidMoves);
        newBoard.SetPieces(DirectionHelper.Opponent(color), captured);

        if (continuations != 0) {
            newBoard.SetKings(capturedKings);
            moves.Add(newBoard);
            coder.Encode(ref moves);
            moves.RemoveLast();
        } else {
            // Read as capturedKings | (finalValidMoves & promotionSquares), by operator
            // precedence.
            newBoard.SetKings(capturedKings | finalValidMoves & promotionSquares);
            moves.Add(newBoard);
            collection.RecordCapture(color, board, ref moves);
            moves.RemoveLast();
        }
    }
    /// <summary>
    /// Four-diagonal driver for AddRayMovesWithMask, with the same order and shared state as
    /// AddSquareRayMoves.
    /// </summary>
    public static void AddSquareRayMovesWithMask<TSquareMover, TMoveCollection, TBoard>(TSquareMover squareMover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, uint promotionSquares, TBoard board, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TSquareMover : IBoardPlanes<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        var combiner = new SquareMoveFunctor<TSquareMover>(squareMover);

        AddRayMovesWithMask(squareMover.JumpNorthWest, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMovesWithMask(squareMover.JumpNorthEast, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMovesWithMask(squareMover.JumpSouthWest, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
        AddRayMovesWithMask(squareMover.JumpSouthEast, color, pieces, opponents, kings, empty, promotionSquares, board, combiner, ref moves, ref coder, ref collection);
    }
    /// <summary>
    /// Short-jump builder without promotion squares. The king mask includes pieces and validMoves
    /// before the branch, so origin and landing squares are marked as kings in both outcomes, along
    /// with any captured kings.
    /// </summary>
    public static void AddRayMovesWithEndMask<TMoveCollection, TMover, TVulnerabledPositionsFunctor, TBoard>(TMover mover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, TBoard board, TVulnerabledPositionsFunctor vulnerable, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TMover : ILayerShifter<uint>
        where TVulnerabledPositionsFunctor : IBitwiseCombiner<uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        uint captured = ApplyMidMask(mover, pieces, opponents, empty);

        if (captured == 0)
            return;

        uint capturedKings = captured & kings;
        uint positionsMask = empty | captured;
        uint remaining = opponents ^ captured;
        uint validMoves = ApplyForwardMask(mover, captured, positionsMask);
        uint continuations = validMoves & vulnerable.CombineWith(remaining, positionsMask);
        var newBoard = new TBoard();
        newBoard.SetPieces(color, pieces | validMoves);
        newBoard.SetKings(capturedKings | pieces | validMoves);
        newBoard.SetPieces(DirectionHelper.Opponent(color), captured);

        if (continuations != 0) {
            moves.Add(newBoard);
            coder.Encode(ref moves);
            moves.RemoveLast();
        }
        else {
            moves.Add(newBoard);
            collection.RecordCapture(color, board, ref moves);
            moves.RemoveLast();
        }
    }
    /// <summary>
    /// Starts from board and calls UndoMove with each board of the list in order, first to last. An
    /// empty list returns board as given. EnumerateRayMoves performs the same replay inline.
    /// </summary>
    public static TBoard ApplyMoves<TBoard>(TBoard board, ref MoveList<TBoard> moves)
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard> {
        TBoard result = board;

        for (int i = 0; i < moves.Count; ++i) {
            result.UndoMove(moves[i]);
        }

        return result;
    }
    /// <summary>
    /// Squares held by color both in the last board of the list and in board; EnumerateRayMoves
    /// computes the same overlap inline.
    /// </summary>
    public static uint GetOverlap<TBoard>(TBoard board, ref MoveList<TBoard> moves, PlayerColor color)
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard> {
        return moves.Last().GetPieces(color) & board.GetPieces(color);
    }
    /// <summary>
    /// Squares where the two boards differ for color; for example, 0b1100 and 0b0110 give 0b1010.
    /// </summary>
    public static uint GetDifference<TBoard>(TBoard first, TBoard second, PlayerColor color)
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard> {
        return first.GetPieces(color) ^ second.GetPieces(color);
    }
    /// <summary>
    /// Four-diagonal driver for AddRayMovesWithEndMask, sharing one SquareMoveFunctor.
    /// </summary>
    public static void AddSquareRayMovesToEdge<TSquareMover, TMoveCollection, TBoard>(TSquareMover squareMover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, TBoard board, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TSquareMover : IBoardPlanes<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        var combiner = new SquareMoveFunctor<TSquareMover>(squareMover);

        AddRayMovesWithEndMask(squareMover.JumpNorthWest, color, pieces, opponents, kings, empty, board, combiner, ref moves, ref coder, ref collection);
        AddRayMovesWithEndMask(squareMover.JumpNorthEast, color, pieces, opponents, kings, empty, board, combiner, ref moves, ref coder, ref collection);
        AddRayMovesWithEndMask(squareMover.JumpSouthWest, color, pieces, opponents, kings, empty, board, combiner, ref moves, ref coder, ref collection);
        AddRayMovesWithEndMask(squareMover.JumpSouthEast, color, pieces, opponents, kings, empty, board, combiner, ref moves, ref coder, ref collection);
    }
    /// <summary>
    /// Keeps the start squares that are ShiftDown of an empty square, then repeatedly applies
    /// ShiftDown within empty and collects every square reached. Start itself is left out, and the
    /// walk stops once a step lands on no empty square.
    /// </summary>
    public static uint FillRay<TMover>(TMover mover, uint start, uint empty)
        where TMover : ILayerShifter<uint> {
        uint result = 0U;
        uint current = start & mover.ShiftDown(empty);

        while (current != 0) {
            current = mover.ShiftDown(current) & empty;
            result |= current;
        }

        return result;
    }
    /// <summary>
    /// Union of FillRay over the four diagonals; SquareSlideFunctor exposes it as the continuation
    /// test for AddMovesFromRays.
    /// </summary>
    public static uint FillSquareRay<TSquareMover>(TSquareMover mover, uint start, uint empty)
        where TSquareMover : IBoardPlanes<uint> {
        return FillRay(mover.JumpNorthWest, start, empty) | FillRay(mover.JumpNorthEast, start, empty) | FillRay(mover.JumpSouthWest, start, empty) | FillRay(mover.JumpSouthEast, start, empty);
    }
    /// <summary>
    /// Builds long-range captures in one direction, giving each landing square its own board. If
    /// any landing can capture again, only those landings are encoded for continuation; otherwise
    /// every landing is reported as a finished capture. The king mask covers pieces, the landing
    /// square and captured kings.
    /// </summary>
    public static void AddMovesFromRays<TMoveCollection, TMover, TSquareMover, TVulnerabledPositionsFunctor, TBoard>(TMover mover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, TBoard board, TVulnerabledPositionsFunctor vulnerable, TSquareMover squareMover, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TMover : ILayerShifter<uint>
        where TSquareMover : IBoardPlanes<uint>
        where TVulnerabledPositionsFunctor : IBitwiseCombiner<uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        // The opponent squares to be captured.
        uint captured = FillBackwardRay(mover, pieces, opponents, empty);

        if (captured == 0)
            return;

        uint capturedKings = captured & kings;
        uint positionsMask = empty | captured;
        uint remaining = opponents ^ captured;
        // The walk continues ShiftUp past the captured squares through the passable mask, so the
        // landings lie beyond the captured piece and stop before the next occupied square.
        uint validMoves = FillForwardRay(mover, captured, positionsMask);
        uint possibleCaptures = validMoves & vulnerable.CombineWith(remaining, positionsMask);

        // Landings that allow another capture take priority: when any exist, landings without one
        // are dropped.
        if (possibleCaptures != 0) {
            while (possibleCaptures != 0) {
                // Each pass takes one landing and clears it with ^=, so 0b1010 is handled as
                // 0b0010 then 0b1000, and the loop ends at zero.
                uint capture = BitUtils.LowestSetBit(possibleCaptures);
                var newBoard = new TBoard();
                newBoard.SetPieces(color, pieces | capture);
                newBoard.SetKings(pieces | capture | capturedKings);
                newBoard.SetPieces(DirectionHelper.Opponent(color), captured);
                moves.Add(newBoard);
                coder.Encode(ref moves);
                moves.RemoveLast();
                possibleCaptures ^= capture;
            }
        } else {
            uint remainingMoves = validMoves;

            while (remainingMoves != 0) {
                uint move = BitUtils.LowestSetBit(remainingMoves);
                var newBoard = new TBoard();
                newBoard.SetPieces(color, pieces | move);
                newBoard.SetKings(pieces | move | capturedKings);
                newBoard.SetPieces(DirectionHelper.Opponent(color), captured);
                moves.Add(newBoard);
                collection.RecordCapture(color, board, ref moves);
                moves.RemoveLast();
                remainingMoves ^= move;
            }
        }
    }
    /// <summary>
    /// Four-diagonal driver for AddMovesFromRays, using a SquareSlideFunctor so continuations are
    /// judged along whole rays.
    /// </summary>
    public static void AddSquareMovesFromRays<TSquareMover, TMoveCollection, TBoard>(TSquareMover squareMover, PlayerColor color, uint pieces, uint opponents, uint kings, uint empty, TBoard board, ref MoveList<TBoard> moves, ref MoveSequenceCoder<TBoard> coder, ref TMoveCollection collection)
        where TSquareMover : IBoardPlanes<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        var combiner = new SquareSlideFunctor<TSquareMover>(squareMover);

        AddMovesFromRays(squareMover.JumpNorthWest, color, pieces, opponents, kings, empty, board, combiner, squareMover, ref moves, ref coder, ref collection);
        AddMovesFromRays(squareMover.JumpNorthEast, color, pieces, opponents, kings, empty, board, combiner, squareMover, ref moves, ref coder, ref collection);
        AddMovesFromRays(squareMover.JumpSouthWest, color, pieces, opponents, kings, empty, board, combiner, squareMover, ref moves, ref coder, ref collection);
        AddMovesFromRays(squareMover.JumpSouthEast, color, pieces, opponents, kings, empty, board, combiner, squareMover, ref moves, ref coder, ref collection);
    }
    /// <summary>
    /// Follows the capture chains of the given pieces. Each pass generates captures from the
    /// current state, with continuations going to the coder and finished ones to the collection.
    /// When the coder is empty the loop stops. Otherwise it decodes one chain, replays it from
    /// board and derives the next state from the resulting position.
    /// </summary>
    public static void EnumerateRayMoves<TSquareMover, TMoveCollection, TBoard>(TSquareMover squareMover, PlayerColor color, uint pieces, uint opponents, uint opponentKings, uint empty, TBoard board, ref MoveList<TBoard> moves, ref TMoveCollection collection)
        where TSquareMover : IBoardPlanes<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        // sequence is a separate list built from moves; it and the coder are disposed in finally
        // even if generation throws.
        var sequence = new MoveList<TBoard>(moves);
        var coder = MoveSequenceCoder<TBoard>.Create();

        try {
            var opponent = DirectionHelper.Opponent(color);

            while (true) {
                AddSquareMovesFromRays(squareMover, color, pieces, opponents, opponentKings, empty, board, ref sequence, ref coder, ref collection);

                if (coder.IsEmpty())
                    break;

                // Decode writes one stored chain into sequence, and the replay below starts from
                // the original board on every pass.
                coder.Decode(ref sequence);
                var current = board;

                int i;
                for (i = 0; i < sequence.Count; ++i) {
                    current.UndoMove(sequence[i]);
                }

                uint overlap = sequence.Last().GetPieces(color) & current.GetPieces(color);
                uint captured = current.GetPieces(opponent) ^ board.GetPieces(opponent);
                // The moving piece is taken as a color king present both in the chain's last step
                // and in the replayed position, so only kings carry a chain on here.
                pieces = current.GetKingSquares(color) & overlap;
                // Squares whose opponent occupancy changed during the chain are kept out of empty,
                // so later steps can neither land on nor slide through them.
                empty = current.EmptySquares & ~captured;
                opponents = current.GetPieces(opponent);
                opponentKings = current.GetKingSquares(opponent);
            }
        } finally {
            sequence.Dispose();
            coder.Dispose();
        }
    }
    /// <summary>
    /// Runs EnumerateRayMoves once per piece, lowest bit first, each with a fresh MoveList disposed
    /// after that piece. Every piece gets the same opponents, empty squares and collection.
    /// </summary>
    public static void AddPieceMoves<TSquareMover, TMoveCollection, TBoard>(TSquareMover squareMover, PlayerColor color, uint pieces, uint opponents, uint opponentKings, uint empty, TBoard board, ref TMoveCollection collection)
        where TSquareMover : IBoardPlanes<uint>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>, new() {
        while (pieces != 0) {
            var moves = MoveList<TBoard>.Create();
            uint piece = BitUtils.LowestSetBit(pieces);
            EnumerateRayMoves(squareMover, color, piece, opponents, opponentKings, empty, board, ref moves, ref collection);
            pieces ^= piece;
            moves.Dispose();
        }
    }
    /// <summary>
    /// Reports non-capturing steps on the two planes; for Black the whiteMover's planes are used,
    /// otherwise the blackMover's. Each candidate gets at most one RecordStep per plane. The call
    /// carries that plane's target mask and a flag that is true when any target is a promotion
    /// square.
    /// </summary>
    public static void AddVerticalAttacks<TMoveCollection, TBoard, TVerticalMoverWhite, TVerticalMoverBlack>(PlayerColor color, TVerticalMoverWhite whiteMover, TVerticalMoverBlack blackMover, TBoard board, uint promotionSquares, ref TMoveCollection collection)
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>
        where TVerticalMoverWhite : IPlanePair<uint>
        where TVerticalMoverBlack : IPlanePair<uint> {
        uint movable = board.GetMovableSquares(color);
        uint empty = board.EmptySquares;
        bool isBlack = color == PlayerColor.Black;
        // Movable squares that have an empty square one ShiftDown step away on either plane.
        uint candidates = isBlack ? ApplyVerticalBackwardMask(whiteMover, movable, empty) : ApplyVerticalBackwardMask(blackMover, movable, empty);

        while (candidates != 0) {
            uint piece = BitUtils.LowestSetBit(candidates);
            uint targets = isBlack ? ApplyForwardMask(whiteMover.LowerPlane, piece, empty) : ApplyForwardMask(blackMover.LowerPlane, piece, empty);

            if (targets != 0) {
                collection.RecordStep(color, piece, targets, !((targets & promotionSquares) == 0));
            }

            targets = isBlack ? ApplyForwardMask(whiteMover.UpperPlane, piece, empty) : ApplyForwardMask(blackMover.UpperPlane, piece, empty);

            if (targets != 0) {
                collection.RecordStep(color, piece, targets, !((targets & promotionSquares) == 0));
            }

            candidates ^= piece;
        }
    }
    /// <summary>
    /// Kings only. One RecordKingStep is made per pair of king and reachable square, over all four
    /// diagonals.
    /// </summary>
    public static void AddSquareAttacks<TBoard, TMoveCollection, TSquareMover>(TSquareMover squareMover, PlayerColor color, TBoard board, ref TMoveCollection collection)
        where TBoard : IBoard<uint, TBoard>, IEquatable<TBoard>
        where TMoveCollection : IBoardFiller<TBoard, uint>
        where TSquareMover : IBoardPlanes<uint> {
        uint empty = board.EmptySquares;
        uint kings = board.GetKingSquares(color);
        // Kings that have an empty square one ShiftDown step away in any diagonal.
        uint candidates = ApplySquareBackwardMask(squareMover, kings, empty);

        while (candidates != 0) {
            uint piece = BitUtils.LowestSetBit(candidates);
            // Every square the king can reach along the four rays, walking through empty squares.
            uint movablePiecePositions = FillSquareForwardRay(squareMover, piece, empty);

            while (movablePiecePositions != 0) {
                uint target = BitUtils.LowestSetBit(movablePiecePositions);
                // Targets are reported one square at a time, lowest first. The king's own square
                // is never among them, because the walk only adds empty squares it moves onto.
                collection.RecordKingStep(color, piece, target);
                movablePiecePositions ^= target;
            }

            candidates ^= piece;
        }
    }
}
}

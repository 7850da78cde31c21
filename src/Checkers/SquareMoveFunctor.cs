/*
 * Supplies AddRayMoves with its continuation test, running ApplySquareDoubleShiftMask over all
 * four diagonals of the wrapped mover.
 */
namespace Checkers {
using App.Clock;

internal struct SquareMoveFunctor<TRMover>
    : IBitwiseCombiner<uint>
    where TRMover : IBoardPlanes<uint> {
    private TRMover mover;
    public SquareMoveFunctor(TRMover squareMover) {
        mover = squareMover;
    }

    public uint CombineWith(uint targets, uint empty) {
        return SlidingMoveGenerator.ApplySquareDoubleShiftMask(mover, targets, empty);
    }
}
}

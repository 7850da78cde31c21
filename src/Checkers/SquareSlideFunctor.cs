/*
 * Gives AddMovesFromRays its continuation test, running FillSquareRay over all four diagonals from
 * the given start squares.
 */
namespace Checkers {
using App.Clock;

internal struct SquareSlideFunctor<TRMover>
    : IBitwiseCombiner<uint>
    where TRMover : IBoardPlanes<uint> {
    private TRMover mover;
    public SquareSlideFunctor(TRMover squareMover) {
        mover = squareMover;
    }

    public uint CombineWith(uint start, uint empty) {
        return SlidingMoveGenerator.FillSquareRay(mover, start, empty);
    }
}
}

/*
 * Feeds AddVerticalRayMoves its continuation test, combining ApplyDoubleShiftMask over the lower
 * and upper planes of the wrapped pair.
 */
namespace Checkers {
using App.Clock;

internal struct VerticalMoveFunctor<TRMover>
    : IBitwiseCombiner<uint>
    where TRMover : IPlanePair<uint> {
    private TRMover mover;
    public VerticalMoveFunctor(TRMover verticalMover) {
        mover = verticalMover;
    }

    public uint CombineWith(uint targets, uint empty) {
        return SlidingMoveGenerator.ApplyVerticalDoubleShiftMask(mover, targets, empty);
    }
}
}

namespace Checkers {
using App.Clock;

/// <summary>
/// One diagonal step over the 32 playable squares of Bitboard. A square's bit index is
/// 4 * rank + file / 2 (see Bitboard.GetShift), so a step adds or takes 3, 4 or 5 depending on
/// whether the square's rank is even or odd; the masks drop squares that would wrap round an
/// edge file, and ranks beyond the board fall out of the 32 bits.
/// </summary>
internal struct DiagonalStep {
    private const uint EvenRanks = 0x0F0F0F0F, OddRanks = 0xF0F0F0F0;
    private readonly int evenShift, oddShift;
    private readonly uint evenMask, oddMask;

    /// <summary>
    /// A positive shift moves up the board (towards higher ranks), a negative one down.
    /// </summary>
    public DiagonalStep(int evenShift, uint evenMask, int oddShift, uint oddMask) {
        this.evenShift = evenShift;
        this.evenMask = evenMask & EvenRanks;
        this.oddShift = oddShift;
        this.oddMask = oddMask & OddRanks;
    }

    public uint Apply(uint squares) {
        return Shift(squares & evenMask, evenShift) | Shift(squares & oddMask, oddShift);
    }

    private static uint Shift(uint squares, int shift) {
        return shift > 0 ? squares << shift : squares >> -shift;
    }
}

/// <summary>
/// A diagonal direction: ShiftUp steps along it, ShiftDown steps back.
/// </summary>
internal sealed class DiagonalShifter : ILayerShifter<uint> {
    private readonly DiagonalStep up, down;

    public DiagonalShifter(DiagonalStep up, DiagonalStep down) {
        this.up = up;
        this.down = down;
    }

    public uint ShiftUp(uint squares) {
        return up.Apply(squares);
    }

    public uint ShiftDown(uint squares) {
        return down.Apply(squares);
    }
}

/// <summary>
/// The four diagonals; north is towards higher ranks, east towards higher files.
/// </summary>
internal sealed class Diagonals : IBoardPlanes<uint> {
    private const uint NotFirstFile = 0xEEEEEEEE, NotLastFile = 0x77777777, AllFiles = 0xFFFFFFFF;
    private static readonly DiagonalStep NorthEastStep = new DiagonalStep(4, AllFiles, 5, NotLastFile);
    private static readonly DiagonalStep NorthWestStep = new DiagonalStep(3, NotFirstFile, 4, AllFiles);
    private static readonly DiagonalStep SouthEastStep = new DiagonalStep(-4, AllFiles, -3, NotLastFile);
    private static readonly DiagonalStep SouthWestStep = new DiagonalStep(-5, NotFirstFile, -4, AllFiles);

    public static readonly ILayerShifter<uint> NorthWest = new DiagonalShifter(NorthWestStep, SouthEastStep);
    public static readonly ILayerShifter<uint> NorthEast = new DiagonalShifter(NorthEastStep, SouthWestStep);
    public static readonly ILayerShifter<uint> SouthWest = new DiagonalShifter(SouthWestStep, NorthEastStep);
    public static readonly ILayerShifter<uint> SouthEast = new DiagonalShifter(SouthEastStep, NorthWestStep);
    public static readonly ILayerShifter<uint>[] Directions = { NorthWest, NorthEast, SouthWest, SouthEast };
    public static readonly Diagonals Instance = new Diagonals();

    public ILayerShifter<uint> JumpNorthWest { get { return NorthWest; } }
    public ILayerShifter<uint> JumpNorthEast { get { return NorthEast; } }
    public ILayerShifter<uint> JumpSouthWest { get { return SouthWest; } }
    public ILayerShifter<uint> JumpSouthEast { get { return SouthEast; } }
}

/// <summary>
/// The two forward diagonals of one side's men: Up for the side that starts on the low ranks,
/// Down for the other.
/// </summary>
internal sealed class DiagonalPair : IPlanePair<uint> {
    public static readonly DiagonalPair Up = new DiagonalPair(Diagonals.NorthWest, Diagonals.NorthEast);
    public static readonly DiagonalPair Down = new DiagonalPair(Diagonals.SouthWest, Diagonals.SouthEast);

    private readonly ILayerShifter<uint> lower, upper;

    private DiagonalPair(ILayerShifter<uint> lower, ILayerShifter<uint> upper) {
        this.lower = lower;
        this.upper = upper;
    }

    public ILayerShifter<uint> LowerPlane { get { return lower; } }
    public ILayerShifter<uint> UpperPlane { get { return upper; } }
}
}

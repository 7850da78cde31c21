using Common.Support.Formats;

namespace App.Clock
{
    /// <summary>
    /// The 32 playable squares of an 8x8 board as bits of a uint, four a rank: bit rank * 4 +
    /// file / 2, over the squares whose file and rank have the same parity (a1 is bit 0, c1 bit 1,
    /// b2 bit 4, h8 bit 31).
    /// </summary>
    internal static class Bitboard32
    {
        public static int ToBitIndex(Square square)
        {
            return square.Rank * 4 + (square.File >> 1);
        }

        /// <summary>
        /// The square of the lowest set bit; bits must not be zero.
        /// </summary>
        public static Square ToPoint(uint bits)
        {
            int index = BitUtils.LowestSetBitIndex(bits);
            int rank = index >> 2;
            return new Square(((index & 3) << 1) + (rank & 1), rank);
        }

        /// <summary>
        /// Mixes the three masks of a position so that every bit of the result depends on all of
        /// them; the transposition table takes its bucket from the low bits.
        /// </summary>
        public static int HashBits(uint light, uint dark, uint kings)
        {
            unchecked
            {
                uint hash = light * 0x9E3779B1u;
                hash ^= (dark + 0x7F4A7C15u) * 0x85EBCA77u;
                hash ^= (kings + 0x165667B1u) * 0xC2B2AE3Du;
                hash ^= hash >> 15;
                hash *= 0x2C1B3C6Du;
                hash ^= hash >> 13;
                return (int)hash;
            }
        }

        /// <summary>
        /// Files and ranks of the board: 8 by 8.
        /// </summary>
        public static Square CreateDefaultSize()
        {
            return new Square(8, 8);
        }

        public static IPersistable ToNode(uint bits)
        {
            return NodeConverter.ToNode(bits);
        }

        public static uint FromNode(IPersistable node)
        {
            return NodeConverter.GetUInt(node);
        }
    }
}

/*
 * Bit helpers for 16-, 32- and 64-bit values. The static constructor fills two 65536-entry tables
 * once: one gives the lowest set bit index of every 16-bit value, the other its set-bit count. The
 * wider overloads split their argument into 16-bit chunks, look each chunk up and combine the
 * answers. Pack32 and Pack64 build a word from one argument per bit, and SumWeights walks a mask's
 * set bits through LowestSetBitIndex.
 */
using System;

namespace App.Clock
{
    static class BitUtils
    {
        /// <summary>
        /// Typed as UInt64 so that UnitBit &lt;&lt; i is a 64-bit shift; an int 1 would have its
        /// shift count taken modulo 32.
        /// </summary>
        public const UInt64 UnitBit = 1;

        static readonly int[] trailingZeroTable;
        public static readonly int[] PopCountTable;

        static BitUtils()
        {
            trailingZeroTable = new int[1 << 16];
            PopCountTable = new int[1 << 16];

            for (uint i = 0; i < (1 << 16); i++)
            {
                // For a nonzero 4-bit value n, quickTable[n] is the index of its lowest set bit
                // and bitTable[n] is its number of set bits; the chain below never reads
                // quickTable[0] because it tests each nibble for zero first.
                var quickTable = new[]
                { 4, 0, 1, 0, 2, 0, 1, 0, 3, 0, 1, 0, 2, 0, 1, 0 };

                var bitTable = new[]
                { 0, 1, 1, 2, 1, 2, 2, 3, 1, 2, 2, 3, 2, 3, 3, 4 };
                
                // Takes the first nonzero nibble from the bottom and adds that nibble's offset:
                // for i = 0x0120 the low nibble is 0 and the next is 2, giving 4 + quickTable[2] =
                // 5. Zero yields 16.
                var first = 
                    (i & 15) != 0 ? quickTable[i & 15] :
                    (i >> 4 & 15) != 0 ? 4 + quickTable[i >> 4 & 15] :
                    (i >> 8 & 15) != 0 ? 8 + quickTable[i >> 8 & 15] :
                    (i >> 12 & 15) != 0 ? 12 + quickTable[i >> 12 & 15] :
                    16;

                trailingZeroTable[i] = first;
                PopCountTable[i] = bitTable[i & 15] + bitTable[i >> 4 & 15]
                      + bitTable[i >> 8 & 15] + bitTable[i >> 12 & 15];
            }
        }

        /// <summary>
        /// Each argument is expected to be 0 or 1; a larger value is ORed in after shifting, so a00
        /// = 3 would set bits 0 and 1.
        /// </summary>
        public static UInt32 Pack32(UInt32 a00, UInt32 a01, UInt32 a02, UInt32 a03, UInt32 a04, UInt32 a05, UInt32 a06, UInt32 a07,
            UInt32 a08, UInt32 a09, UInt32 a10, UInt32 a11, UInt32 a12, UInt32 a13, UInt32 a14, UInt32 a15,
            UInt32 a16, UInt32 a17, UInt32 a18, UInt32 a19, UInt32 a20, UInt32 a21, UInt32 a22, UInt32 a23,
            UInt32 a24, UInt32 a25, UInt32 a26, UInt32 a27, UInt32 a28, UInt32 a29, UInt32 a30, UInt32 a31)
        {
            return a00 | a01 << 1 | a02 << 2 | a03 << 3 | a04 << 4 | a05 << 5 | a06 << 6 | a07 << 7
                | a08 << 8 | a09 << 9 | a10 << 10 | a11 << 11 | a12 << 12 | a13 << 13 | a14 << 14 | a15 << 15
                | a16 << 16 | a17 << 17 | a18 << 18 | a19 << 19 | a20 << 20 | a21 << 21 | a22 << 22 | a23 << 23
                | a24 << 24 | a25 << 25 | a26 << 26 | a27 << 27 | a28 << 28 | a29 << 29 | a30 << 30 | a31 << 31;
        }

        public static UInt64 Pack64(UInt32 a00, UInt32 a01, UInt32 a02, UInt32 a03, UInt32 a04, UInt32 a05, UInt32 a06, UInt32 a07,
            UInt32 a08, UInt32 a09, UInt32 a10, UInt32 a11, UInt32 a12, UInt32 a13, UInt32 a14, UInt32 a15,
            UInt32 a16, UInt32 a17, UInt32 a18, UInt32 a19, UInt32 a20, UInt32 a21, UInt32 a22, UInt32 a23,
            UInt32 a24, UInt32 a25, UInt32 a26, UInt32 a27, UInt32 a28, UInt32 a29, UInt32 a30, UInt32 a31,
            UInt32 a32, UInt32 a33, UInt32 a34, UInt32 a35, UInt32 a36, UInt32 a37, UInt32 a38, UInt32 a39,
            UInt32 a40, UInt32 a41, UInt32 a42, UInt32 a43, UInt32 a44, UInt32 a45, UInt32 a46, UInt32 a47,
            UInt32 a48, UInt32 a49, UInt32 a50, UInt32 a51, UInt32 a52, UInt32 a53, UInt32 a54, UInt32 a55,
            UInt32 a56, UInt32 a57, UInt32 a58, UInt32 a59, UInt32 a60, UInt32 a61, UInt32 a62, UInt32 a63)
        {
            // The first 32 terms are shifted as UInt32 and widened afterwards. From a32 on, each
            // term is cast to UInt64 before shifting, because a 32-bit shift count is taken modulo
            // 32 and a32 << 32 would leave a32 in bit 0.
            return a00 | a01 << 1 | a02 << 2 | a03 << 3 | a04 << 4 | a05 << 5 | a06 << 6 | a07 << 7
                 | a08 << 8 | a09 << 9 | a10 << 10 | a11 << 11 | a12 << 12 | a13 << 13 | a14 << 14 | a15 << 15
                 | a16 << 16 | a17 << 17 | a18 << 18 | a19 << 19 | a20 << 20 | a21 << 21 | a22 << 22 | a23 << 23
                 | a24 << 24 | a25 << 25 | a26 << 26 | a27 << 27 | a28 << 28 | a29 << 29 | a30 << 30 | a31 << 31
                 | (UInt64)a32 << 32 | (UInt64)a33 << 33 | (UInt64)a34 << 34 | (UInt64)a35 << 35
                 | (UInt64)a36 << 36 | (UInt64)a37 << 37 | (UInt64)a38 << 38 | (UInt64)a39 << 39
                 | (UInt64)a40 << 40 | (UInt64)a41 << 41 | (UInt64)a42 << 42 | (UInt64)a43 << 43
                 | (UInt64)a44 << 44 | (UInt64)a45 << 45 | (UInt64)a46 << 46 | (UInt64)a47 << 47
                 | (UInt64)a48 << 48 | (UInt64)a49 << 49 | (UInt64)a50 << 50 | (UInt64)a51 << 51
                 | (UInt64)a52 << 52 | (UInt64)a53 << 53 | (UInt64)a54 << 54 | (UInt64)a55 << 55
                 | (UInt64)a56 << 56 | (UInt64)a57 << 57 | (UInt64)a58 << 58 | (UInt64)a59 << 59
                 | (UInt64)a60 << 60 | (UInt64)a61 << 61 | (UInt64)a62 << 62 | (UInt64)a63 << 63;
        }

        public static int CountBits(UInt16 a) { return PopCountTable[a]; }
        public static int CountBits(UInt32 a) { return PopCountTable[a & 65535] + PopCountTable[a >> 16]; }
        /// <summary>
        /// Returns popcount(a) minus popcount(b) and may be negative; a = 0xFF, b = 0x1 gives 8 - 1
        /// = 7.
        /// </summary>
        public static int CountBitsDifference(UInt32 a, UInt32 b) { return (PopCountTable[a & 65535] - PopCountTable[b & 65535]) + (PopCountTable[a >> 16] - PopCountTable[b >> 16]); }
        public static int CountBits(UInt64 a) { return PopCountTable[a & 65535] + PopCountTable[a >> 16 & 65535] + PopCountTable[a >> 32 & 65535] + PopCountTable[a >> 48]; }

        public static int CountBitsDifference(UInt64 a, UInt64 b)
        {
            return (PopCountTable[a & 65535] - PopCountTable[b & 65535])
                 + (PopCountTable[a >> 16 & 65535] - PopCountTable[b >> 16 & 65535])
                 + (PopCountTable[a >> 32 & 65535] - PopCountTable[b >> 32 & 65535])
                 + (PopCountTable[a >> 48] - PopCountTable[b >> 48]);
        }

        /// <summary>
        /// Adds table[i] for every set bit i, lowest first, and clears each bit after use. table
        /// must cover every index that can be set, and bb = 0 returns 0. For bb = 0b1010 the result
        /// is table[1] + table[3].
        /// </summary>
        public static int SumWeights(UInt64 bb, int[] table)
        {
            var result = 0;
            while (bb != 0)
            {
                var i = LowestSetBitIndex(bb);
                result += table[i];
                bb ^= UnitBit << i;
            }
            return result;
        }

        public static int[] TrailingZeroTable { get { return trailingZeroTable; } }

        public static int LowestSetBitIndex(UInt16 x) { return trailingZeroTable[x]; }
        /// <summary>
        /// OR with 16 acts as addition because a nonzero half gives an index below 16: x =
        /// 0x00080000 yields 3 | 16 = 19. For x = 0 both halves are zero and the result is 16 | 16
        /// = 16.
        /// </summary>
        public static int LowestSetBitIndex(UInt32 x)
        {
            var value = x & 65535;
            return value != 0 ? trailingZeroTable[value] : trailingZeroTable[x >> 16] | 16;
        }

        /// <summary>
        /// Uses the lower 32 bits unless they are zero, then the nonzero 16-bit chunk within them,
        /// adding 0, 16, 32 or 48 by OR. x = 0 reaches trailingZeroTable[0] | 48 and returns 48.
        /// </summary>
        public static int LowestSetBitIndex(UInt64 x)
        {
            if ((x & 0xFFFFFFFF) == 0)
            {
                var value = (UInt32)(x >> 32);
                var part = value & 65535;
                return part != 0 ? trailingZeroTable[part] | 32 : trailingZeroTable[value >> 16] | 48;
            }
            else
            {
                var value = (UInt32)x;
                var part = value & 65535;
                return part != 0 ? trailingZeroTable[part] : trailingZeroTable[value >> 16] | 16;
            }
        }

        /// <summary>
        /// Isolates the lowest set bit: 12 (1100) gives 4 (0100).
        /// </summary>
        public static UInt32 LowestSetBit(UInt32 x) { return x & ~(x - 1); }
        public static UInt64 LowestSetBit(UInt64 x) { return x & ~(x - 1); }
        /// <summary>
        /// The int shift masks n to 0..31, so n = 3 toggles bit 3 and n = 35 does the same.
        /// </summary>
        public static void FlipBit(ref UInt32 x, int n) { x = (uint)(x ^ (1 << n)); }
        
        /// <summary>
        /// Scans from bit 31 down; it returns 0 both for 1 and for 0.
        /// </summary>
        public static int HighestSetBitIndex(UInt32 number)
        {
            for (int i = 31; i >= 0; i--)
                if ((number >> i & 1) == 1) return i;

            return 0;
        }
    }
}

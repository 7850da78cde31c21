/*
 * Derives an 8-byte value from two strings. Both are trimmed and uppercased, then joined, and the
 * UTF-16 bytes are hashed with SHA-1. The 20-byte digest is folded into 8 bytes by XOR.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Licensing.Crypto {
  internal static class KeyDeriver {
    public static byte[] DeriveKey(String first, String second) {
      return ComputeFoldedHash(JoinNormalized(first, second));
    }

    public static String JoinNormalized(String first, String second) {
      return first.Trim().ToUpper() + second.Trim().ToUpper();
    }

    public static byte[] ComputeFoldedHash(string text) {
      byte[] _Sd_output = new byte[8];

      SHA1 _Sd_sha = SHA1.Create();

      byte[] _Sd_outBytes = _Sd_sha.ComputeHash(Encoding.Unicode.GetBytes(text));

      for (int _Sd_i = 0; _Sd_i < _Sd_outBytes.Length; _Sd_i++) {
        // Digest byte i is XORed into output[i % 8], so bytes 0, 8 and 16 all combine into
        // output[0].
        _Sd_output[_Sd_i % 8] ^= _Sd_outBytes[_Sd_i];
      }

      return _Sd_output;
    }
  }
}

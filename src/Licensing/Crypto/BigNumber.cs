/*
 * Fixed-size unsigned big integer of 70 little-endian 32-bit words, and the top bit of word 69
 * acts as a two's-complement sign for overflow checks. Add, Subtract and Multiply work word by
 * word with carries. Division splits into a single-word path and a normalized multi-word long
 * division; Modulo and Divide pick between them. ModPow builds a Barrett constant once through
 * Divide, then squares and multiplies with BarrettReduction. Constructors accept ulongs, word
 * arrays, big-endian bytes or digit strings, and ToBytes and ToString convert back. Every
 * operation relies on the words above dataLength being zero.
 */
using System;
using System.Text;

namespace Licensing.Crypto {
  internal class BigNumber {
    /// <summary>
    /// A character's index here is its digit value, for example 'A' is 10 and 'Z' is 35. This
    /// limits radixes to 36.
    /// </summary>
    public const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// 70 words give 2240 bits. The highest bit of data[69] doubles as the sign bit in the overflow
    /// checks.
    /// </summary>
    private const int MaxLength = 70;
    private uint[] data; // -- 数字部分，低位在前
    private int dataLength; // -- 数字部分的有效长度

    /// <summary>
    /// Zero is stored as one word holding 0, so dataLength is never below 1.
    /// </summary>
    public BigNumber() {
      data = new uint[MaxLength];
      dataLength = 1;
    }

    /// <summary>
    /// Only the used words are copied. The fresh array keeps every higher word zero.
    /// </summary>
    public BigNumber(BigNumber other) {
      data = new uint[MaxLength];
      dataLength = other.dataLength;

      for (int i = 0; i < dataLength; i++) {
        data[i] = other.data[i];
      }
    }

    /// <summary>
    /// The value is split low word first, for example 0x100000002 gives data[0]=2, data[1]=1 and
    /// dataLength 2. Zero leaves dataLength at 0 until it is reset to 1 below.
    /// </summary>
    public BigNumber(UInt64 value) {
      data = new UInt32[MaxLength];
      dataLength = 0;

      while (value != 0 && dataLength < MaxLength) {
        data[dataLength] = (uint)(value & 0xFFFFFFFF);
        value >>= 32;
        dataLength++;
      }

      if (value != 0 || ((data[69] & 0x80000000) != 0)) {
        throw (new OverflowException());
      }

      if (dataLength == 0) {
        dataLength = 1;
      }
    }

    /// <summary>
    /// The words come most significant first and are reversed into low-first order, so {1, 2} gives
    /// data[0]=2 and data[1]=1. Leading zero words are then trimmed.
    /// </summary>
    public BigNumber(UInt32[] words) {
      dataLength = words.Length;

      if (dataLength > MaxLength) {
        throw (new OverflowException());
      }

      data = new uint[MaxLength];

      for (int i = (dataLength - 1), j = 0; i >= 0; i--, j++) {
        data[j] = words[i];
      }

      while (dataLength > 1 && data[dataLength - 1] == 0) dataLength--;
    }

    /// <summary>
    /// The bytes are big-endian. Whole 4-byte groups are read from the end, and the 1 to 3 leftover
    /// leading bytes form the top word. For example, {01,02,03,04,05} gives data[0]=0x02030405,
    /// then remainder 1 puts 0x01 in data[1].
    /// </summary>
    public BigNumber(Byte[] bytes) {
      dataLength = bytes.Length >> 2;

      int remainder = bytes.Length & 3;

      if (remainder != 0) {
        dataLength++;
      }

      if (dataLength > MaxLength) {
        throw (new OverflowException());
      }

      data = new uint[MaxLength];

      for (int i = (bytes.Length - 1), j = 0; i >= 3; i -= 4, j++) {
        data[j] = ((uint)bytes[i - 3] << 24) + ((uint)bytes[i - 2] << 16) + ((uint)bytes[i - 1] << 8) + bytes[i];
      }

      switch (remainder) {
        case 1:
          data[dataLength - 1] = bytes[0];
          break;
        case 2:
          data[dataLength - 1] = ((uint)bytes[0] << 8) + bytes[1];
          break;
        case 3:
          data[dataLength - 1] = ((uint)bytes[0] << 16) + ((uint)bytes[1] << 8) + (bytes[2]);
          break;
        default:
          break;
      }

      while (dataLength > 1 && data[dataLength - 1] == 0) dataLength--;
    }

    /// <summary>
    /// Digits are read from the last character to the first, adding digit times the current place
    /// value. For example, "1F" in radix 16 gives 15*1 and then 1*16, which is 31. A character
    /// outside Digits, or one whose value is at least radix, throws OverflowException, and a sign
    /// bit that does not match the '-' prefix throws too.
    /// </summary>
    public BigNumber(String text, int radix) {
      BigNumber placeValue = new BigNumber(1);
      BigNumber sum = new BigNumber();

      text = text.ToUpper().Trim();

      int firstDigit = 0;

      if (text[0] == '-') {
        firstDigit = 1;
      }

      for (int i = text.Length - 1; i >= firstDigit; i--) {
        int digit = Digits.IndexOf(text[i]);

        if (digit >= radix || digit < 0) {
          throw (new OverflowException());
        }

        if (text[0] == '-') {
          digit = -digit;
        }

        sum = Add(sum, Multiply(placeValue, new BigNumber((ulong)digit)));

        // The place value is only raised while another digit is left, so no unused power of the
        // radix is computed after the last digit.
        if (i - 1 >= firstDigit) {
          placeValue = Multiply(placeValue, new BigNumber((ulong)radix));
        }
      }

      if (text[0] == '-') {
        if ((sum.data[69] & 0x80000000) == 0) {
          throw (new OverflowException());
        }
      }
      else {
        if ((sum.data[69] & 0x80000000) != 0) {
          throw (new OverflowException());
        }
      }

      data = new uint[MaxLength];

      for (int i = 0; i < sum.dataLength; i++) {
        data[i] = sum.data[i];
      }

      dataLength = sum.dataLength;
    }

    /// <summary>
    /// When left is below right, the result is a copy of left. Otherwise a one-word divisor takes
    /// the faster single-word path. A zero divisor reaches a ulong division by zero and throws
    /// DivideByZeroException.
    /// </summary>
    public static BigNumber Modulo(BigNumber left, BigNumber right) {
      BigNumber quotient = new BigNumber();
      BigNumber remainder = new BigNumber(left);

      if (IsLessThan(left, right)) {
        return remainder;
      }

      if (right.dataLength == 1) {
        DivideSingleWord(left, right, quotient, remainder);
      }
      else {
        DivideMultiWord(left, right, quotient, remainder);
      }

      return remainder;
    }

    /// <summary>
    /// This is long division for divisors of two or more words. Divisor and dividend are first
    /// shifted left until the divisor's top bit is set, which keeps each quotient-word estimate
    /// close. Every step then guesses one quotient word from the top buffer words, corrects it and
    /// subtracts. The quotient words come out most significant first, and the buffer is shifted
    /// back to give the remainder.
    /// </summary>
    private static void DivideMultiWord(BigNumber dividend, BigNumber divisor, BigNumber quotient, BigNumber remainder) {
      uint[] quotientWords = new uint[MaxLength];

      // The extra word gives the normalizing left shift room for the bits carried out of the
      // dividend's top word.
      int bufferLength = dividend.dataLength + 1;
      uint[] buffer = new uint[bufferLength];

      uint mask = 0x80000000;
      uint topWord = divisor.data[divisor.dataLength - 1];

      int shiftCount = 0;
      int quotientLength = 0;

      // shiftCount is the number of leading zero bits in the divisor's top word, for example 15
      // for 0x00010000.
      while (mask != 0 && (topWord & mask) == 0) {
        shiftCount++;
        mask >>= 1;
      }

      for (int i = 0; i < dividend.dataLength; i++) {
        buffer[i] = dividend.data[i];
      }

      ShiftLeftInPlace(buffer, shiftCount);
      divisor = ShiftLeft(divisor, shiftCount);

      // j is the number of quotient words to produce, one for each position the divisor can slide
      // down the buffer.
      int j = bufferLength - divisor.dataLength;

      int pos = bufferLength - 1;

      ulong firstDivisorWord = divisor.data[divisor.dataLength - 1];
      ulong secondDivisorWord = divisor.data[divisor.dataLength - 2];
      int windowLength = (divisor.dataLength + 1);
      uint[] windowWords = new uint[windowLength];

      for (; j > 0; j--) {
        ulong dividendPart = ((ulong)buffer[pos] << 32) + buffer[pos - 1];
        ulong estimate = dividendPart / firstDivisorWord;
        ulong estimateRemainder = dividendPart % firstDivisorWord;
        bool done = false;
        while (!done) {
          done = true;

          // The two-word estimate can reach 2^32 or be too big by the second-divisor-word test.
          // Each case lowers the estimate by one, and the test repeats only while the adjusted
          // remainder still fits in 32 bits.
          if (estimate == 0x100000000 || estimate * secondDivisorWord > ((estimateRemainder << 32) + buffer[pos - 2])) {
            estimate--;
            estimateRemainder += firstDivisorWord;
            if (estimateRemainder < 0x100000000) {
              done = false;
            }
          }
        }

        // The window holds divisor.dataLength+1 words, top word first, which is the order the
        // uint[] constructor expects.
        for (int i = 0; i < windowLength; i++) {
          windowWords[i] = buffer[pos - i];
        }

        BigNumber window = new BigNumber(windowWords);
        BigNumber product = Multiply(divisor, new BigNumber(estimate));

        // The final exact check lowers the estimate until estimate times divisor no longer exceeds
        // the window.
        while (IsGreaterThan(product, window)) {
          estimate--;
          product = Subtract(product, divisor);
        }

        BigNumber difference = Subtract(window, product);

        for (int i = 0; i < windowLength; i++) {
          // The difference is stored low-first, so index divisor.dataLength - i maps each word
          // back to buffer[pos - i].
          buffer[pos - i] = difference.data[divisor.dataLength - i];
        }

        quotientWords[quotientLength++] = (uint)estimate;
        pos--;
      }

      // The quotient words were collected most significant first, so they are reversed into
      // low-first order.
      quotient.dataLength = quotientLength;

      int k = 0;
      int l = quotient.dataLength - 1;

      while (l >= 0) {
        quotient.data[k] = quotientWords[l];
        l--;
        k++;
      }

      for (; k < MaxLength; k++) {
        quotient.data[k] = 0;
      }

      while (quotient.dataLength > 1 && quotient.data[quotient.dataLength - 1] == 0) {
        quotient.dataLength--;
      }

      if (quotient.dataLength == 0) {
        quotient.dataLength = 1;
      }

      // Shifting right by shiftCount undoes the normalization, which turns the leftover buffer
      // into the true remainder.
      remainder.dataLength = ShiftRightInPlace(buffer, shiftCount);

      for (k = 0; k < remainder.dataLength; k++) {
        remainder.data[k] = buffer[k];
      }

      for (; k < MaxLength; k++) {
        remainder.data[k] = 0;
      }
    }

    /// <summary>
    /// This shifts a copy, so the argument keeps its value.
    /// </summary>
    public static BigNumber ShiftLeft(BigNumber value, int shiftCount) {
      BigNumber result = new BigNumber(value);
      result.dataLength = ShiftLeftInPlace(result.data, shiftCount);
      return result;
    }

    /// <summary>
    /// The shift runs in steps of at most 32 bits, so a shift of 40 becomes 32 and then 8. A carry
    /// goes into a new top word only while the array has room, and bits past the end are dropped.
    /// The trimmed length is returned.
    /// </summary>
    private static int ShiftLeftInPlace(uint[] buffer, int shiftCount) {
      int shift = 32;
      int length = buffer.Length;

      while (length > 1 && buffer[length - 1] == 0) length--;

      int remaining = shiftCount;

      while (remaining > 0) {
        if (remaining < shift) {
          shift = remaining;
        }

        UInt64 carry = 0;
        for (int i = 0; i < length; i++) {
          UInt64 shifted = (UInt64)buffer[i] << shift;
          shifted |= carry;

          buffer[i] = (UInt32)(shifted & 0xFFFFFFFF);
          carry = shifted >> 32;
        }

        if (carry != 0 && length + 1 <= buffer.Length) {
          buffer[length] = (UInt32)carry;
          length++;
        }

        remaining -= shift;
      }

      return length;
    }

    /// <summary>
    /// The first steps shift a whole word with backShift 0, which moves each word down one place.
    /// The last partial step of s bits carries the low bits of each word down by 32-s, for example
    /// 28 for s=4. The trimmed length is returned.
    /// </summary>
    private static int ShiftRightInPlace(uint[] buffer, int shiftCount) {
      int shift = 32;
      int backShift = 0;
      int length = buffer.Length;

      while (length > 1 && buffer[length - 1] == 0) length--;

      int remaining = shiftCount;
      while (remaining > 0) {
        if (remaining < shift) {
          shift = remaining;
          backShift = 32 - shift;
        }

        UInt64 carry = 0;
        for (int i = length - 1; i >= 0; i--) {
          UInt64 shifted = (UInt64)buffer[i] >> shift;
          shifted |= carry;
          carry = (UInt64)buffer[i] << backShift;
          buffer[i] = (UInt32)shifted;
        }

        remaining -= shift;
      }

      while (length > 1 && buffer[length - 1] == 0) length--;

      return length;
    }

    /// <summary>
    /// This is schoolbook division by a single word, working from the top down. Each step divides
    /// the 64-bit pair of the previous remainder word and the current word. The dividend is copied
    /// into remainder before quotient is written, so a caller may pass the same object as dividend
    /// and quotient. For example, 2^32 (words 1,0) divided by 2 skips the top word because 1 &lt;
    /// 2, then 2^32/2 gives quotient word 2^31 and remainder 0.
    /// </summary>
    private static void DivideSingleWord(BigNumber dividend, BigNumber divisor, BigNumber quotient, BigNumber remainder) {
      uint[] quotientWords = new UInt32[MaxLength];
      int quotientLength = 0;

      for (int i = 0; i < MaxLength; i++) {
        remainder.data[i] = dividend.data[i];
      }

      remainder.dataLength = dividend.dataLength;

      while (remainder.dataLength > 1 && remainder.data[remainder.dataLength - 1] == 0) remainder.dataLength--;

      ulong divisorWord = divisor.data[0];
      int pos = remainder.dataLength - 1;
      ulong dividendPart = remainder.data[pos];
      ulong firstQuotientWord;

      // A top word smaller than the divisor adds no quotient word, so the quotient can be one word
      // shorter than the dividend.
      if (dividendPart >= divisorWord) {
        firstQuotientWord = dividendPart / divisorWord;
        quotientWords[quotientLength++] = (UInt32)firstQuotientWord;
        remainder.data[pos] = (UInt32)(dividendPart % divisorWord);
      }

      pos--;
      while (pos >= 0) {
        dividendPart = ((ulong)remainder.data[pos + 1] << 32) + remainder.data[pos];
        ulong quotientWord = dividendPart / divisorWord;

        quotientWords[quotientLength++] = (uint)quotientWord;
        remainder.data[pos + 1] = 0;
        remainder.data[pos--] = (uint)(dividendPart % divisorWord);
      }

      quotient.dataLength = quotientLength;

      int k = 0;
      int l = quotient.dataLength - 1;

      while (l >= 0) {
        quotient.data[k] = quotientWords[l];
        l--;
        k++;
      }

      for (; k < MaxLength; k++) {
        quotient.data[k] = 0;
      }

      while (quotient.dataLength > 1 && quotient.data[quotient.dataLength - 1] == 0) quotient.dataLength--;

      if (quotient.dataLength == 0) quotient.dataLength = 1;

      while (remainder.dataLength > 1 && remainder.data[remainder.dataLength - 1] == 0) remainder.dataLength--;
    }

    /// <summary>
    /// The sign bits decide first. After that the words are compared from the longer operand's top
    /// down, which works because unused words are zero. Equal values return false.
    /// </summary>
    public static bool IsGreaterThan(BigNumber left, BigNumber right) {
      const int _SignIndex = 69;

      if ((left.data[_SignIndex] & 0x80000000) != 0 && (right.data[_SignIndex] & 0x80000000) == 0) {
        return false;
      }

      if ((left.data[_SignIndex] & 0x80000000) == 0 && ((right.data[_SignIndex] & 0x80000000) != 0)) {
        return true;
      }

      int length = left.dataLength > right.dataLength ? left.dataLength : right.dataLength;

      for (int i = length - 1; i >= 0; i--) {
        if (left.data[i] != right.data[i]) {
          if (left.data[i] > right.data[i]) {
            return true;
          }

          return false;
        }
      }

      return false;
    }

    /// <summary>
    /// This mirrors IsGreaterThan: a negative left is smaller than a non-negative right, and equal
    /// values return false.
    /// </summary>
    public static bool IsLessThan(BigNumber left, BigNumber right) {
      const int _SignIndex = 69;

      uint[] a = left.data;
      uint[] b = right.data;

      if ((a[_SignIndex] & 0x80000000) != 0 && (b[_SignIndex] & 0x80000000) == 0) {
        return true;
      }

      if ((a[_SignIndex] & 0x80000000) == 0 && ((b[_SignIndex] & 0x80000000) != 0)) {
        return false;
      }

      int length = (left.dataLength > right.dataLength) ? left.dataLength : right.dataLength;

      for (int i = length - 1; i >= 0; i--) {
        if (a[i] != b[i]) {
          if (a[i] < b[i]) {
            return true;
          }

          return false;
        }
      }

      return false;
    }

    public static bool IsSameOrGreaterThan(BigNumber left, BigNumber right) {
      return (left == right) || IsGreaterThan(left, right);
    }

    /// <summary>
    /// The remainder is computed but thrown away. A left below right gives zero.
    /// </summary>
    public static BigNumber Divide(BigNumber left, BigNumber right) {
      BigNumber quotient = new BigNumber();
      BigNumber remainder = new BigNumber();

      if (IsLessThan(left, right)) {
        return quotient;
      }

      if (right.dataLength == 1) {
        DivideSingleWord(left, right, quotient, remainder);
      }
      else {
        DivideMultiWord(left, right, quotient, remainder);
      }

      return quotient;
    }

    /// <summary>
    /// This is right-to-left binary exponentiation. factor holds this^(2^i) mod modulus for bit i,
    /// and result takes factor in for each set exponent bit. All reductions use one Barrett
    /// constant.
    /// </summary>
    public BigNumber ModPow(BigNumber exponent, BigNumber modulus) {
      BigNumber result = new BigNumber(1);
      BigNumber factor = Modulo(this, modulus);

      BigNumber constant = new BigNumber();
      // The constant is floor(2^(64n) / modulus) for an n-word modulus. For a 4-word modulus, word
      // 8 is set to 1 with dataLength 9 before dividing.
      int pos = modulus.dataLength * 2;

      constant.data[pos] = 1;
      constant.dataLength = pos + 1;

      constant = Divide(constant, modulus);

      int bitCount = exponent.GetBitLength();
      int bitsDone = 0;

      for (int i = 0; i < exponent.dataLength; i++) {
        uint mask = 0x1;

        for (int j = 0; j < 32; j++) {
          if ((exponent.data[i] & mask) != 0) {
            result = BarrettReduction(Multiply(result, factor), modulus, constant);
          }

          mask <<= 1;
          factor = BarrettReduction(Multiply(factor, factor), modulus, constant);

          // Once factor reaches 1, every later square stays 1 and multiplying by it no longer
          // changes result, so result can be returned early.
          if (factor.dataLength == 1 && factor.data[0] == 1) {
            return result;
          }

          bitsDone++;

          // The loop stops after the exponent's highest set bit, so the zero bits above it in the
          // last word cause no extra squaring.
          if (bitsDone == bitCount) {
            break;
          }

        }
      }

      return result;
    }

    /// <summary>
    /// This returns big-endian bytes with no leading zero byte. The top word writes from its first
    /// non-zero byte, and every lower word writes all 4 bytes. For example, data[1]=0x0102 and
    /// data[0]=3 give 41 bits, so 6 bytes: 01 02 00 00 00 03. Zero gives an empty array.
    /// </summary>
    public byte[] ToBytes() {
      int bitLength = GetBitLength();
      int byteCount = (bitLength >> 3);

      if ((bitLength & 0x7) != 0) {
        byteCount++;
      }

      byte[] bytes = new byte[byteCount];
      int pos = 0;
      uint part;

      uint word = data[dataLength - 1];

      if ((part = (word >> 24) & 0xFF) != 0) {
        bytes[pos++] = (byte)part;
      }

      if ((part = (word >> 16) & 0xFF) != 0 || pos > 0) {
        bytes[pos++] = (byte)part;
      }

      if ((part = (word >> 8) & 0xFF) != 0 || pos > 0) {
        bytes[pos++] = (byte)part;
      }

      if ((part = (word) & 0xFF) != 0 || pos > 0) {
        bytes[pos++] = (byte)part;
      }

      for (int j = dataLength - 2; j >= 0; j--) {
        word = data[j];
        bytes[pos + 3] = (byte)((word) & 0xFF);

        word >>= 8;
        bytes[pos + 2] = (byte)((word) & 0xFF);

        word >>= 8;
        bytes[pos + 1] = (byte)((word) & 0xFF);

        word >>= 8;
        bytes[pos] = (byte)((word) & 0xFF);
        pos += 4;
      }
      return bytes;
    }

    /// <summary>
    /// This also trims dataLength on the instance. The result is the bit count of the top word plus
    /// 32 for each lower word, so data[1]=1 gives 1+32=33, and zero gives 0.
    /// </summary>
    public int GetBitLength() {
      while (dataLength > 1 && data[dataLength - 1] == 0) dataLength--;

      uint topWord = data[dataLength - 1];

      uint mask = 0x80000000;
      int bits = 32;

      while (bits > 0) {
        if ((topWord & mask) != 0) {
          break;
        }

        bits--;

        mask >>= 1;
      }

      bits += ((dataLength - 1) << 5);

      return bits;
    }

    /// <summary>
    /// Each pass divides by radix and puts the remainder digit in front. Passing quotient as both
    /// dividend and output works because DivideSingleWord reads the dividend before it writes the
    /// quotient. For example, 31 in radix 16 gives "F" and then "1", which is "1F".
    /// </summary>
    public string ToString(int radix) {
      if (radix < 2 || radix > 36) {
        throw (new ArgumentException("The radix parameter must be [2; 36]"));
      }

      BigNumber rest = this;

      if (rest.dataLength == 1 && rest.data[0] == 0) {
        return "0";
      }

      StringBuilder result = new StringBuilder();

      BigNumber quotient = new BigNumber();
      BigNumber remainder = new BigNumber();

      BigNumber divisor = new BigNumber((ulong)radix);

      while (rest.dataLength > 1 || (rest.dataLength == 1 && rest.data[0] != 0)) {
        DivideSingleWord(rest, divisor, quotient, remainder);
        result.Insert(0, Digits[(int)remainder.data[0]]);
        rest = quotient;
      }

      return result.ToString();
    }

    /// <summary>
    /// For an n-word modulus with b=2^32, this reduces a value below b^(2n). q1 drops the low n-1
    /// words, q3 is q1 times the constant with the low n+1 words dropped, and the remainder is the
    /// value minus q3 times modulus, both taken mod b^(n+1). A few subtractions of the modulus
    /// finish the result.
    /// </summary>
    private BigNumber BarrettReduction(BigNumber value, BigNumber modulus, BigNumber constant) {
      int n = modulus.dataLength;

      int k = n + 1;
      int start = n - 1;
      BigNumber q1 = new BigNumber();

      int valueIndex = start;
      int q1Index = 0;

      while (valueIndex < value.dataLength) {
        q1.data[q1Index] = value.data[valueIndex];
        valueIndex++;
        q1Index++;
      }

      q1.dataLength = value.dataLength - (start);

      if (q1.dataLength <= 0) {
        q1.dataLength = 1;
      }

      BigNumber q2 = Multiply(q1, constant);
      BigNumber q3 = new BigNumber();

      int q2Index = k;
      int q3Index = 0;

      while (q2Index < q2.dataLength) {
        q3.data[q3Index] = q2.data[q2Index];
        q2Index++;
        q3Index++;
      }

      q3.dataLength = q2.dataLength - (k);

      if (q3.dataLength <= 0) {
        q3.dataLength = 1;
      }

      BigNumber r1 = new BigNumber();
      int copyLength = (value.dataLength > k) ? k : value.dataLength;

      for (int i = 0; i < copyLength; i++) {
        r1.data[i] = value.data[i];
      }

      r1.dataLength = copyLength;

      BigNumber r2 = new BigNumber();

      // Only words below k are kept from q3*modulus, which gives that product mod b^(n+1) with no
      // need for a full multiplication.
      for (int i = 0; i < q3.dataLength; i++) {
        if (q3.data[i] != 0) {
          ulong carry = 0;

          int j = 0;
          int r2Index = i;

          while (j < modulus.dataLength && r2Index < k) {
            ulong product = ((ulong)q3.data[i]) * ((ulong)modulus.data[j]) + r2.data[r2Index] + carry;
            r2.data[r2Index] = (uint)(product & 0xFFFFFFFF);
            carry = product >> 32;
            j++;
            r2Index++;
          }

          if (r2Index < k) {
            r2.data[r2Index] = (uint)carry;
          }
        }
      }

      r2.dataLength = k;

      while (r2.dataLength > 1 && r2.data[r2.dataLength - 1] == 0) r2.dataLength--;

      r1 = Subtract(r1, r2);

      // A borrow means r1 < r2 mod b^(n+1), so adding b^k (word k set to 1) brings the difference
      // back into range.
      if ((r1.data[69] & 0x80000000) != 0) {
        BigNumber offset = new BigNumber();

        offset.data[k] = 0x00000001;
        offset.dataLength = k + 1;

        r1 = Add(r1, offset);
      }

      while (IsSameOrGreaterThan(r1, modulus)) {
        r1 = Subtract(r1, modulus);
      }

      return r1;
    }

    /// <summary>
    /// This subtracts word by word with a borrow. A final borrow fills every word up to 69 with
    /// 0xFFFFFFFF, which gives a two's-complement negative, so 1 - 2 has data[0]=0xFFFFFFFF and
    /// dataLength 70. The overflow check throws when the operand signs differ and the result's sign
    /// differs from left's.
    /// </summary>
    public static BigNumber Subtract(BigNumber left, BigNumber right) {
      BigNumber result = new BigNumber();
      result.dataLength = left.dataLength > right.dataLength ? left.dataLength : right.dataLength;

      long borrow = 0;

      for (int i = 0; i < result.dataLength; i++) {
        long difference = (long)left.data[i] - (long)right.data[i] - borrow;
        result.data[i] = (UInt32)(difference & 0xFFFFFFFF);

        if (difference < 0) {
          borrow = 1;
        }
        else {
          borrow = 0;
        }
      }

      if (borrow != 0) {
        for (int i = result.dataLength; i < MaxLength; i++) {
          result.data[i] = 0xFFFFFFFF;
        }

        result.dataLength = MaxLength;
      }

      while (result.dataLength > 1 && result.data[result.dataLength - 1] == 0) result.dataLength--;

      const int _SignIndex = 69;

      if ((left.data[_SignIndex] & 0x80000000) != (right.data[_SignIndex] & 0x80000000) && (result.data[_SignIndex] & 0x80000000) != (left.data[_SignIndex] & 0x80000000)) {
        throw (new OverflowException());
      }

      return result;
    }

    /// <summary>
    /// A final carry gets a new word only below MaxLength. OverflowException is thrown when two
    /// operands of the same sign give a result with the other sign.
    /// </summary>
    public static BigNumber Add(BigNumber left, BigNumber right) {
      BigNumber result = new BigNumber();
      result.dataLength = left.dataLength > right.dataLength ? left.dataLength : right.dataLength;

      long carry = 0;

      for (int i = 0; i < result.dataLength; i++) {
        long sum = (long)left.data[i] + (long)right.data[i] + carry;
        carry = sum >> 32;
        result.data[i] = (UInt32)(sum & 0xFFFFFFFF);
      }

      if (carry != 0 && result.dataLength < MaxLength) {
        result.data[result.dataLength] = (UInt32)(carry);
        result.dataLength++;
      }

      while (result.dataLength > 1 && result.data[result.dataLength - 1] == 0) result.dataLength--;

      const int _SignIndex = 69;

      if ((left.data[_SignIndex] & 0x80000000) == (right.data[_SignIndex] & 0x80000000) && (result.data[_SignIndex] & 0x80000000) != (left.data[_SignIndex] & 0x80000000)) {
        throw (new OverflowException());
      }

      return result;
    }

    /// <summary>
    /// This is schoolbook multiplication: each non-zero word of left is multiplied across right and
    /// added into the result at offset i. The length is capped at 70 words, and a product whose top
    /// bit of word 69 is set ends in OverflowException.
    /// </summary>
    public static BigNumber Multiply(BigNumber left, BigNumber right) {
      const int _SignIndex = 69;

      bool leftSign = false;
      bool rightSign = false;

      BigNumber result = new BigNumber();

      for (int i = 0; i < left.dataLength; i++) {
        if (left.data[i] != 0) {
          ulong carry = 0;

          int j = 0;
          int k = i;

          while (j < right.dataLength) {
            ulong product = ((ulong)left.data[i]) * ((ulong)right.data[j]) + result.data[k] + carry;
            result.data[k] = (UInt32)(product & 0xFFFFFFFF);
            carry = product >> 32;

            j++;
            k++;
          }

          if (carry != 0) {
            result.data[i + right.dataLength] = (uint)carry;
          }
        }
      }

      result.dataLength = left.dataLength + right.dataLength;

      if (result.dataLength > MaxLength) {
        result.dataLength = MaxLength;
      }

      while (result.dataLength > 1 && result.data[result.dataLength - 1] == 0) {
        result.dataLength--;
      }

      if ((result.data[_SignIndex] & 0x80000000) != 0) {
        if ((leftSign != rightSign) && (result.data[_SignIndex]) == 0x80000000) {
          if (result.dataLength == 1) {
            return result;
          }
          else {
            bool isMaxNegative = true;

            for (int i = 0; i < result.dataLength - 1 && isMaxNegative != false; i++) {
              if (result.data[i] != 0) {
                isMaxNegative = false;
              }
            }

            if (isMaxNegative) {
              return result;
            }
          }
        }

        throw (new OverflowException());
      }
      return result;
    }
  }
}

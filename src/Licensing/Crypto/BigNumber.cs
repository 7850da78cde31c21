using System;
using System.Text;

namespace Licensing.Crypto {
  internal class BigNumber {
    public const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    private const int MaxLength = 70;
    private uint[] data; // -- 数字部分，低位在前
    private int dataLength; // -- 数字部分的有效长度

    public BigNumber() {
      data = new uint[MaxLength];
      dataLength = 1;
    }

    public BigNumber(BigNumber other) {
      data = new uint[MaxLength];
      dataLength = other.dataLength;

      for (int i = 0; i < dataLength; i++) {
        data[i] = other.data[i];
      }
    }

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

    public BigNumber(Byte[] bytes) {
      dataLength = bytes.Length >> 2;

      int _Sd_Remainder = bytes.Length & 3;

      if (_Sd_Remainder != 0) {
        dataLength++;
      }

      if (dataLength > MaxLength) {
        throw (new OverflowException());
      }

      data = new uint[MaxLength];

      for (int _Sd_i = (bytes.Length - 1), _Sd_j = 0; _Sd_i >= 3; _Sd_i -= 4, _Sd_j++) {
        data[_Sd_j] = ((uint)bytes[_Sd_i - 3] << 24) + ((uint)bytes[_Sd_i - 2] << 16) + ((uint)bytes[_Sd_i - 1] << 8) + bytes[_Sd_i];
      }

      switch (_Sd_Remainder) {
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

    public BigNumber(String text, int radix) {
      BigNumber _Sd_BigInt = new BigNumber(1);
      BigNumber _Sd_BigInt2 = new BigNumber();

      text = text.ToUpper().Trim();

      int _Sd_Limit = 0;

      if (text[0] == '-') {
        _Sd_Limit = 1;
      }

      for (int _Sd_i = text.Length - 1; _Sd_i >= _Sd_Limit; _Sd_i--) {
        int _Sd_Value = Digits.IndexOf(text[_Sd_i]);

        if (_Sd_Value >= radix || _Sd_Value < 0) {
          throw (new OverflowException());
        }

        if (text[0] == '-') {
          _Sd_Value = -_Sd_Value;
        }

        _Sd_BigInt2 = Add(_Sd_BigInt2, Multiply(_Sd_BigInt, new BigNumber((ulong)_Sd_Value)));

        if (_Sd_i - 1 >= _Sd_Limit) {
          _Sd_BigInt = Multiply(_Sd_BigInt, new BigNumber((ulong)radix));
        }
      }

      if (text[0] == '-') {
        if ((_Sd_BigInt2.data[69] & 0x80000000) == 0) {
          throw (new OverflowException());
        }
      }
      else {
        if ((_Sd_BigInt2.data[69] & 0x80000000) != 0) {
          throw (new OverflowException());
        }
      }

      data = new uint[MaxLength];

      for (int _Sd_i = 0; _Sd_i < _Sd_BigInt2.dataLength; _Sd_i++) {
        data[_Sd_i] = _Sd_BigInt2.data[_Sd_i];
      }

      dataLength = _Sd_BigInt2.dataLength;
    }

    public static BigNumber Modulo(BigNumber left, BigNumber right) {
      BigNumber _Sd_Quotient = new BigNumber();
      BigNumber _Sd_Remainder = new BigNumber(left);

      if (IsLessThan(left, right)) {
        return _Sd_Remainder;
      }

      if (right.dataLength == 1) {
        DivideSingleWord(left, right, _Sd_Quotient, _Sd_Remainder);
      }
      else {
        DivideMultiWord(left, right, _Sd_Quotient, _Sd_Remainder);
      }

      return _Sd_Remainder;
    }

    private static void DivideMultiWord(BigNumber dividend, BigNumber divisor, BigNumber quotient, BigNumber remainder) {
      uint[] _Sd_Quotient = new uint[MaxLength];

      int _Sd_x = dividend.dataLength + 1;
      uint[] _Sd_Temp1 = new uint[_Sd_x];

      uint _Sd_mask = 0x80000000;
      uint _Sd_val = divisor.data[divisor.dataLength - 1];

      int _Sd_ShiftCount = 0;
      int _Sd_Quotient_Index = 0;

      while (_Sd_mask != 0 && (_Sd_val & _Sd_mask) == 0) {
        _Sd_ShiftCount++;
        _Sd_mask >>= 1;
      }

      for (int _Sd_i = 0; _Sd_i < dividend.dataLength; _Sd_i++) {
        _Sd_Temp1[_Sd_i] = dividend.data[_Sd_i];
      }

      ShiftLeftInPlace(_Sd_Temp1, _Sd_ShiftCount);
      divisor = ShiftLeft(divisor, _Sd_ShiftCount);

      int _Sd_j = _Sd_x - divisor.dataLength;

      int _Sd_Pos = _Sd_x - 1;

      ulong _Sd_BigInt = divisor.data[divisor.dataLength - 1];
      ulong _Sd_BigInt2 = divisor.data[divisor.dataLength - 2];
      int _Sd_BigInt3 = (divisor.dataLength + 1);
      uint[] _Sd_BigInt4 = new uint[_Sd_BigInt3];

      for (; _Sd_j > 0; _Sd_j--) {
        ulong _Sd_BigInt5 = ((ulong)_Sd_Temp1[_Sd_Pos] << 32) + _Sd_Temp1[_Sd_Pos - 1];
        ulong _Sd_BigInt6 = _Sd_BigInt5 / _Sd_BigInt;
        ulong _Sd_BigInt7 = _Sd_BigInt5 % _Sd_BigInt;
        bool _Sd_BigInt8 = false;
        while (!_Sd_BigInt8) {
          _Sd_BigInt8 = true;

          if (_Sd_BigInt6 == 0x100000000 || _Sd_BigInt6 * _Sd_BigInt2 > ((_Sd_BigInt7 << 32) + _Sd_Temp1[_Sd_Pos - 2])) {
            _Sd_BigInt6--;
            _Sd_BigInt7 += _Sd_BigInt;
            if (_Sd_BigInt7 < 0x100000000) {
              _Sd_BigInt8 = false;
            }
          }
        }

        for (int _Sd_i = 0; _Sd_i < _Sd_BigInt3; _Sd_i++) {
          _Sd_BigInt4[_Sd_i] = _Sd_Temp1[_Sd_Pos - _Sd_i];
        }

        BigNumber _Sd_BigInt9 = new BigNumber(_Sd_BigInt4);
        BigNumber _Sd_BigInt0 = Multiply(divisor, new BigNumber(_Sd_BigInt6));

        while (IsGreaterThan(_Sd_BigInt0, _Sd_BigInt9)) {
          _Sd_BigInt6--;
          _Sd_BigInt0 = Subtract(_Sd_BigInt0, divisor);
        }

        BigNumber _Sd_BigInt1 = Subtract(_Sd_BigInt9, _Sd_BigInt0);

        for (int _Sd_i = 0; _Sd_i < _Sd_BigInt3; _Sd_i++) {
          _Sd_Temp1[_Sd_Pos - _Sd_i] = _Sd_BigInt1.data[divisor.dataLength - _Sd_i];
        }

        _Sd_Quotient[_Sd_Quotient_Index++] = (uint)_Sd_BigInt6;
        _Sd_Pos--;
      }

      quotient.dataLength = _Sd_Quotient_Index;

      int _Sd_k = 0;
      int _Sd_l = quotient.dataLength - 1;

      while (_Sd_l >= 0) {
        quotient.data[_Sd_k] = _Sd_Quotient[_Sd_l];
        _Sd_l--;
        _Sd_k++;
      }

      for (; _Sd_k < MaxLength; _Sd_k++) {
        quotient.data[_Sd_k] = 0;
      }

      while (quotient.dataLength > 1 && quotient.data[quotient.dataLength - 1] == 0) {
        quotient.dataLength--;
      }

      if (quotient.dataLength == 0) {
        quotient.dataLength = 1;
      }

      remainder.dataLength = ShiftRightInPlace(_Sd_Temp1, _Sd_ShiftCount);

      for (_Sd_k = 0; _Sd_k < remainder.dataLength; _Sd_k++) {
        remainder.data[_Sd_k] = _Sd_Temp1[_Sd_k];
      }

      for (; _Sd_k < MaxLength; _Sd_k++) {
        remainder.data[_Sd_k] = 0;
      }
    }

    public static BigNumber ShiftLeft(BigNumber value, int shiftCount) {
      BigNumber _Sd_BigInt = new BigNumber(value);
      _Sd_BigInt.dataLength = ShiftLeftInPlace(_Sd_BigInt.data, shiftCount);
      return _Sd_BigInt;
    }

    private static int ShiftLeftInPlace(uint[] buffer, int shiftCount) {
      int _Sd_Shift = 32;
      int _Sd_NumPos = buffer.Length;

      while (_Sd_NumPos > 1 && buffer[_Sd_NumPos - 1] == 0) _Sd_NumPos--;

      int _Sd_pos = shiftCount;

      while (_Sd_pos > 0) {
        if (_Sd_pos < _Sd_Shift) {
          _Sd_Shift = _Sd_pos;
        }

        UInt64 _Sd_Carry = 0;
        for (int _Sd_i = 0; _Sd_i < _Sd_NumPos; _Sd_i++) {
          UInt64 _Sd_Carry2 = (UInt64)buffer[_Sd_i] << _Sd_Shift;
          _Sd_Carry2 |= _Sd_Carry;

          buffer[_Sd_i] = (UInt32)(_Sd_Carry2 & 0xFFFFFFFF);
          _Sd_Carry = _Sd_Carry2 >> 32;
        }

        if (_Sd_Carry != 0 && _Sd_NumPos + 1 <= buffer.Length) {
          buffer[_Sd_NumPos] = (UInt32)_Sd_Carry;
          _Sd_NumPos++;
        }

        _Sd_pos -= _Sd_Shift;
      }

      return _Sd_NumPos;
    }

    private static int ShiftRightInPlace(uint[] buffer, int shiftCount) {
      int _Sd_Shift = 32;
      int _Sd_Shift2 = 0;
      int _Sd_NumPos = buffer.Length;

      while (_Sd_NumPos > 1 && buffer[_Sd_NumPos - 1] == 0) _Sd_NumPos--;

      int _Sd_pos = shiftCount;
      while (_Sd_pos > 0) {
        if (_Sd_pos < _Sd_Shift) {
          _Sd_Shift = _Sd_pos;
          _Sd_Shift2 = 32 - _Sd_Shift;
        }

        UInt64 _Sd_Carry = 0;
        for (int _Sd_i = _Sd_NumPos - 1; _Sd_i >= 0; _Sd_i--) {
          UInt64 _Sd_Carry2 = (UInt64)buffer[_Sd_i] >> _Sd_Shift;
          _Sd_Carry2 |= _Sd_Carry;
          _Sd_Carry = (UInt64)buffer[_Sd_i] << _Sd_Shift2;
          buffer[_Sd_i] = (UInt32)_Sd_Carry2;
        }

        _Sd_pos -= _Sd_Shift;
      }

      while (_Sd_NumPos > 1 && buffer[_Sd_NumPos - 1] == 0) _Sd_NumPos--;

      return _Sd_NumPos;
    }

    private static void DivideSingleWord(BigNumber dividend, BigNumber divisor, BigNumber quotient, BigNumber remainder) {
      uint[] _Sd_Quotient = new UInt32[MaxLength];
      int _Sd_x = 0;

      for (int _Sd_i = 0; _Sd_i < MaxLength; _Sd_i++) {
        remainder.data[_Sd_i] = dividend.data[_Sd_i];
      }

      remainder.dataLength = dividend.dataLength;

      while (remainder.dataLength > 1 && remainder.data[remainder.dataLength - 1] == 0) remainder.dataLength--;

      ulong _Sd_BigInt = divisor.data[0];
      int _Sd_y = remainder.dataLength - 1;
      ulong _Sd_BigInt2 = remainder.data[_Sd_y];
      ulong _Sd_BigInt3;

      if (_Sd_BigInt2 >= _Sd_BigInt) {
        _Sd_BigInt3 = _Sd_BigInt2 / _Sd_BigInt;
        _Sd_Quotient[_Sd_x++] = (UInt32)_Sd_BigInt3;
        remainder.data[_Sd_y] = (UInt32)(_Sd_BigInt2 % _Sd_BigInt);
      }

      _Sd_y--;
      while (_Sd_y >= 0) {
        _Sd_BigInt2 = ((ulong)remainder.data[_Sd_y + 1] << 32) + remainder.data[_Sd_y];
        ulong _Sd_BigInt4 = _Sd_BigInt2 / _Sd_BigInt;

        _Sd_Quotient[_Sd_x++] = (uint)_Sd_BigInt4;
        remainder.data[_Sd_y + 1] = 0;
        remainder.data[_Sd_y--] = (uint)(_Sd_BigInt2 % _Sd_BigInt);
      }

      quotient.dataLength = _Sd_x;

      int _Sd_k = 0;
      int _Sd_l = quotient.dataLength - 1;

      while (_Sd_l >= 0) {
        quotient.data[_Sd_k] = _Sd_Quotient[_Sd_l];
        _Sd_l--;
        _Sd_k++;
      }

      for (; _Sd_k < MaxLength; _Sd_k++) {
        quotient.data[_Sd_k] = 0;
      }

      while (quotient.dataLength > 1 && quotient.data[quotient.dataLength - 1] == 0) quotient.dataLength--;

      if (quotient.dataLength == 0) quotient.dataLength = 1;

      while (remainder.dataLength > 1 && remainder.data[remainder.dataLength - 1] == 0) remainder.dataLength--;
    }

    public static bool IsGreaterThan(BigNumber left, BigNumber right) {
      const int _SignIndex = 69;

      if ((left.data[_SignIndex] & 0x80000000) != 0 && (right.data[_SignIndex] & 0x80000000) == 0) {
        return false;
      }

      if ((left.data[_SignIndex] & 0x80000000) == 0 && ((right.data[_SignIndex] & 0x80000000) != 0)) {
        return true;
      }

      int _Sd_Pos = left.dataLength > right.dataLength ? left.dataLength : right.dataLength;

      for (int _Sd_i = _Sd_Pos - 1; _Sd_i >= 0; _Sd_i--) {
        if (left.data[_Sd_i] != right.data[_Sd_i]) {
          if (left.data[_Sd_i] > right.data[_Sd_i]) {
            return true;
          }

          return false;
        }
      }

      return false;
    }

    public static bool IsLessThan(BigNumber left, BigNumber right) {
      const int _SignIndex = 69;

      uint[] _Sd_a = left.data;
      uint[] _Sd_b = right.data;

      if ((_Sd_a[_SignIndex] & 0x80000000) != 0 && (_Sd_b[_SignIndex] & 0x80000000) == 0) {
        return true;
      }

      if ((_Sd_a[_SignIndex] & 0x80000000) == 0 && ((_Sd_b[_SignIndex] & 0x80000000) != 0)) {
        return false;
      }

      int _Sd_Pos = (left.dataLength > right.dataLength) ? left.dataLength : right.dataLength;

      for (int _Sd_i = _Sd_Pos - 1; _Sd_i >= 0; _Sd_i--) {
        if (_Sd_a[_Sd_i] != _Sd_b[_Sd_i]) {
          if (_Sd_a[_Sd_i] < _Sd_b[_Sd_i]) {
            return true;
          }

          return false;
        }
      }

      return false;
    }

    public static bool AreEqual(BigNumber left, BigNumber right) {
      return (left == right) || IsGreaterThan(left, right);
    }

    public static BigNumber Divide(BigNumber left, BigNumber right) {
      BigNumber _Sd_BigInt = new BigNumber();
      BigNumber _Sd_BigInt2 = new BigNumber();

      if (IsLessThan(left, right)) {
        return _Sd_BigInt;
      }

      if (right.dataLength == 1) {
        DivideSingleWord(left, right, _Sd_BigInt, _Sd_BigInt2);
      }
      else {
        DivideMultiWord(left, right, _Sd_BigInt, _Sd_BigInt2);
      }

      return _Sd_BigInt;
    }

    public BigNumber ModPow(BigNumber exponent, BigNumber modulus) {
      BigNumber _Sd_BigInt = new BigNumber(1);
      BigNumber _Sd_BigInt2 = Modulo(this, modulus);

      BigNumber _Sd_BigInt3 = new BigNumber();
      int _Sd_Pos = modulus.dataLength * 2;

      _Sd_BigInt3.data[_Sd_Pos] = 1;
      _Sd_BigInt3.dataLength = _Sd_Pos + 1;

      _Sd_BigInt3 = Divide(_Sd_BigInt3, modulus);

      int _Sd_ShiftCount = exponent.GetBitLength();
      int _Sd_FindShiftCount = 0;

      for (int _Sd_i = 0; _Sd_i < exponent.dataLength; _Sd_i++) {
        uint _Sd_mask = 0x1;

        for (int _Sd_j = 0; _Sd_j < 32; _Sd_j++) {
          if ((exponent.data[_Sd_i] & _Sd_mask) != 0) {
            _Sd_BigInt = BarrettReduction(Multiply(_Sd_BigInt, _Sd_BigInt2), modulus, _Sd_BigInt3);
          }

          _Sd_mask <<= 1;
          _Sd_BigInt2 = BarrettReduction(Multiply(_Sd_BigInt2, _Sd_BigInt2), modulus, _Sd_BigInt3);

          if (_Sd_BigInt2.dataLength == 1 && _Sd_BigInt2.data[0] == 1) {
            return _Sd_BigInt;
          }

          _Sd_FindShiftCount++;

          if (_Sd_FindShiftCount == _Sd_ShiftCount) {
            break;
          }

        }
      }

      return _Sd_BigInt;
    }

    public byte[] ToBytes() {
      int _Sd_BigInt = GetBitLength();
      int _Sd_BigInt2 = (_Sd_BigInt >> 3);

      if ((_Sd_BigInt & 0x7) != 0) {
        _Sd_BigInt2++;
      }

      byte[] _Sd_PaddedBigInt = new byte[_Sd_BigInt2];
      int _Sd_PadPos = 0;
      uint _Sd_Tmp;

      uint _Sd_BigInt3 = data[dataLength - 1];

      if ((_Sd_Tmp = (_Sd_BigInt3 >> 24) & 0xFF) != 0) {
        _Sd_PaddedBigInt[_Sd_PadPos++] = (byte)_Sd_Tmp;
      }

      if ((_Sd_Tmp = (_Sd_BigInt3 >> 16) & 0xFF) != 0 || _Sd_PadPos > 0) {
        _Sd_PaddedBigInt[_Sd_PadPos++] = (byte)_Sd_Tmp;
      }

      if ((_Sd_Tmp = (_Sd_BigInt3 >> 8) & 0xFF) != 0 || _Sd_PadPos > 0) {
        _Sd_PaddedBigInt[_Sd_PadPos++] = (byte)_Sd_Tmp;
      }

      if ((_Sd_Tmp = (_Sd_BigInt3) & 0xFF) != 0 || _Sd_PadPos > 0) {
        _Sd_PaddedBigInt[_Sd_PadPos++] = (byte)_Sd_Tmp;
      }

      for (int _Sd_j = dataLength - 2; _Sd_j >= 0; _Sd_j--) {
        _Sd_BigInt3 = data[_Sd_j];
        _Sd_PaddedBigInt[_Sd_PadPos + 3] = (byte)((_Sd_BigInt3) & 0xFF);

        _Sd_BigInt3 >>= 8;
        _Sd_PaddedBigInt[_Sd_PadPos + 2] = (byte)((_Sd_BigInt3) & 0xFF);

        _Sd_BigInt3 >>= 8;
        _Sd_PaddedBigInt[_Sd_PadPos + 1] = (byte)((_Sd_BigInt3) & 0xFF);

        _Sd_BigInt3 >>= 8;
        _Sd_PaddedBigInt[_Sd_PadPos] = (byte)((_Sd_BigInt3) & 0xFF);
        _Sd_PadPos += 4;
      }
      return _Sd_PaddedBigInt;
    }

    public int GetBitLength() {
      while (dataLength > 1 && data[dataLength - 1] == 0) dataLength--;

      uint _Sd_BigInt = data[dataLength - 1];

      uint _Sd_BigInt2 = 0x80000000;
      int _Sd_BigInt3 = 32;

      while (_Sd_BigInt3 > 0) {
        if ((_Sd_BigInt & _Sd_BigInt2) != 0) {
          break;
        }

        _Sd_BigInt3--;

        _Sd_BigInt2 >>= 1;
      }

      _Sd_BigInt3 += ((dataLength - 1) << 5);

      return _Sd_BigInt3;
    }

    public string ToString(int radix) {
      if (radix < 2 || radix > 36) {
        throw (new ArgumentException("The radix parameter must be [2; 36]"));
      }

      BigNumber _Sd_X1 = this;

      if (_Sd_X1.dataLength == 1 && _Sd_X1.data[0] == 0) {
        return "0";
      }

      StringBuilder _Sd_Result = new StringBuilder();

      BigNumber _Sd_Quotient = new BigNumber();
      BigNumber _Sd_Remainder = new BigNumber();

      BigNumber _Sd_DivideAmount = new BigNumber((ulong)radix);

      while (_Sd_X1.dataLength > 1 || (_Sd_X1.dataLength == 1 && _Sd_X1.data[0] != 0)) {
        DivideSingleWord(_Sd_X1, _Sd_DivideAmount, _Sd_Quotient, _Sd_Remainder);
        _Sd_Result.Insert(0, Digits[(int)_Sd_Remainder.data[0]]);
        _Sd_X1 = _Sd_Quotient;
      }

      return _Sd_Result.ToString();
    }

    private BigNumber BarrettReduction(BigNumber value, BigNumber modulus, BigNumber constant) {
      int _Sd_n = modulus.dataLength;

      int _Sd_k = _Sd_n + 1;
      int _Sd_Start = _Sd_n - 1;
      BigNumber _Sd_BigInt = new BigNumber();

      int _Sd_K = _Sd_Start;
      int _Sd_BigInt2 = 0;

      while (_Sd_K < value.dataLength) {
        _Sd_BigInt.data[_Sd_BigInt2] = value.data[_Sd_K];
        _Sd_K++;
        _Sd_BigInt2++;
      }

      _Sd_BigInt.dataLength = value.dataLength - (_Sd_Start);

      if (_Sd_BigInt.dataLength <= 0) {
        _Sd_BigInt.dataLength = 1;
      }

      BigNumber _Sd_BigInt3 = Multiply(_Sd_BigInt, constant);
      BigNumber _Sd_BigInt4 = new BigNumber();

      int _Sd_BigInt5 = _Sd_k;
      int _Sd_BigInt6 = 0;

      while (_Sd_BigInt5 < _Sd_BigInt3.dataLength) {
        _Sd_BigInt4.data[_Sd_BigInt6] = _Sd_BigInt3.data[_Sd_BigInt5];
        _Sd_BigInt5++;
        _Sd_BigInt6++;
      }

      _Sd_BigInt4.dataLength = _Sd_BigInt3.dataLength - (_Sd_k);

      if (_Sd_BigInt4.dataLength <= 0) {
        _Sd_BigInt4.dataLength = 1;
      }

      BigNumber _Sd_BigInt7 = new BigNumber();
      int _Sd_BigInt8 = (value.dataLength > _Sd_k) ? _Sd_k : value.dataLength;

      for (int _Sd_i = 0; _Sd_i < _Sd_BigInt8; _Sd_i++) {
        _Sd_BigInt7.data[_Sd_i] = value.data[_Sd_i];
      }

      _Sd_BigInt7.dataLength = _Sd_BigInt8;

      BigNumber _Sd_BigInt9 = new BigNumber();

      for (int _Sd_i = 0; _Sd_i < _Sd_BigInt4.dataLength; _Sd_i++) {
        if (_Sd_BigInt4.data[_Sd_i] != 0) {
          ulong _Sd_BigInt0 = 0;

          int _Sd_j = 0;
          int _Sd_BigInt1 = _Sd_i;

          while (_Sd_j < modulus.dataLength && _Sd_BigInt1 < _Sd_k) {
            ulong _Sd_BigInt10 = ((ulong)_Sd_BigInt4.data[_Sd_i]) * ((ulong)modulus.data[_Sd_j]) + _Sd_BigInt9.data[_Sd_BigInt1] + _Sd_BigInt0;
            _Sd_BigInt9.data[_Sd_BigInt1] = (uint)(_Sd_BigInt10 & 0xFFFFFFFF);
            _Sd_BigInt0 = _Sd_BigInt10 >> 32;
            _Sd_j++;
            _Sd_BigInt1++;
          }

          if (_Sd_BigInt1 < _Sd_k) {
            _Sd_BigInt9.data[_Sd_BigInt1] = (uint)_Sd_BigInt0;
          }
        }
      }

      _Sd_BigInt9.dataLength = _Sd_k;

      while (_Sd_BigInt9.dataLength > 1 && _Sd_BigInt9.data[_Sd_BigInt9.dataLength - 1] == 0) _Sd_BigInt9.dataLength--;

      _Sd_BigInt7 = Subtract(_Sd_BigInt7, _Sd_BigInt9);

      if ((_Sd_BigInt7.data[69] & 0x80000000) != 0) {
        BigNumber _Sd_BigInt0 = new BigNumber();

        _Sd_BigInt0.data[_Sd_k] = 0x00000001;
        _Sd_BigInt0.dataLength = _Sd_k + 1;

        _Sd_BigInt7 = Add(_Sd_BigInt7, _Sd_BigInt0);
      }

      while (AreEqual(_Sd_BigInt7, modulus)) {
        _Sd_BigInt7 = Subtract(_Sd_BigInt7, modulus);
      }

      return _Sd_BigInt7;
    }

    public static BigNumber Subtract(BigNumber left, BigNumber right) {
      BigNumber _Sd_Result = new BigNumber();
      _Sd_Result.dataLength = left.dataLength > right.dataLength ? left.dataLength : right.dataLength;

      long _Sd_Carry = 0;

      for (int _Sd_i = 0; _Sd_i < _Sd_Result.dataLength; _Sd_i++) {
        long _Sd_BigInt = (long)left.data[_Sd_i] - (long)right.data[_Sd_i] - _Sd_Carry;
        _Sd_Result.data[_Sd_i] = (UInt32)(_Sd_BigInt & 0xFFFFFFFF);

        if (_Sd_BigInt < 0) {
          _Sd_Carry = 1;
        }
        else {
          _Sd_Carry = 0;
        }
      }

      if (_Sd_Carry != 0) {
        for (int _Sd_i = _Sd_Result.dataLength; _Sd_i < MaxLength; _Sd_i++) {
          _Sd_Result.data[_Sd_i] = 0xFFFFFFFF;
        }

        _Sd_Result.dataLength = MaxLength;
      }

      while (_Sd_Result.dataLength > 1 && _Sd_Result.data[_Sd_Result.dataLength - 1] == 0) _Sd_Result.dataLength--;

      const int _SignIndex = 69;

      if ((left.data[_SignIndex] & 0x80000000) != (right.data[_SignIndex] & 0x80000000) && (_Sd_Result.data[_SignIndex] & 0x80000000) != (left.data[_SignIndex] & 0x80000000)) {
        throw (new OverflowException());
      }

      return _Sd_Result;
    }

    public static BigNumber Add(BigNumber left, BigNumber right) {
      BigNumber _Sd_Result = new BigNumber();
      _Sd_Result.dataLength = left.dataLength > right.dataLength ? left.dataLength : right.dataLength;

      long _Sd_Carry = 0;

      for (int _Sd_i = 0; _Sd_i < _Sd_Result.dataLength; _Sd_i++) {
        long _Sd_Sum = (long)left.data[_Sd_i] + (long)right.data[_Sd_i] + _Sd_Carry;
        _Sd_Carry = _Sd_Sum >> 32;
        _Sd_Result.data[_Sd_i] = (UInt32)(_Sd_Sum & 0xFFFFFFFF);
      }

      if (_Sd_Carry != 0 && _Sd_Result.dataLength < MaxLength) {
        _Sd_Result.data[_Sd_Result.dataLength] = (UInt32)(_Sd_Carry);
        _Sd_Result.dataLength++;
      }

      while (_Sd_Result.dataLength > 1 && _Sd_Result.data[_Sd_Result.dataLength - 1] == 0) _Sd_Result.dataLength--;

      const int _SignIndex = 69;

      if ((left.data[_SignIndex] & 0x80000000) == (right.data[_SignIndex] & 0x80000000) && (_Sd_Result.data[_SignIndex] & 0x80000000) != (left.data[_SignIndex] & 0x80000000)) {
        throw (new OverflowException());
      }

      return _Sd_Result;
    }

    public static BigNumber Multiply(BigNumber left, BigNumber right) {
      const int _SignIndex = 69;

      bool _Sd_sign = false;
      bool _Sd_sign2 = false;

      BigNumber _Sd_Result = new BigNumber();

      for (int _Sd_i = 0; _Sd_i < left.dataLength; _Sd_i++) {
        if (left.data[_Sd_i] != 0) {
          ulong _Sd_Carry = 0;

          int _Sd_j = 0;
          int _Sd_k = _Sd_i;

          while (_Sd_j < right.dataLength) {
            ulong _Sd_BigInt = ((ulong)left.data[_Sd_i]) * ((ulong)right.data[_Sd_j]) + _Sd_Result.data[_Sd_k] + _Sd_Carry;
            _Sd_Result.data[_Sd_k] = (UInt32)(_Sd_BigInt & 0xFFFFFFFF);
            _Sd_Carry = _Sd_BigInt >> 32;

            _Sd_j++;
            _Sd_k++;
          }

          if (_Sd_Carry != 0) {
            _Sd_Result.data[_Sd_i + right.dataLength] = (uint)_Sd_Carry;
          }
        }
      }

      _Sd_Result.dataLength = left.dataLength + right.dataLength;

      if (_Sd_Result.dataLength > MaxLength) {
        _Sd_Result.dataLength = MaxLength;
      }

      while (_Sd_Result.dataLength > 1 && _Sd_Result.data[_Sd_Result.dataLength - 1] == 0) {
        _Sd_Result.dataLength--;
      }

      if ((_Sd_Result.data[_SignIndex] & 0x80000000) != 0) {
        if ((_Sd_sign != _Sd_sign2) && (_Sd_Result.data[_SignIndex]) == 0x80000000) {
          if (_Sd_Result.dataLength == 1) {
            return _Sd_Result;
          }
          else {
            bool _Sd_IsMaxNeg = true;

            for (int _Sd_i = 0; _Sd_i < _Sd_Result.dataLength - 1 && _Sd_IsMaxNeg != false; _Sd_i++) {
              if (_Sd_Result.data[_Sd_i] != 0) {
                _Sd_IsMaxNeg = false;
              }
            }

            if (_Sd_IsMaxNeg) {
              return _Sd_Result;
            }
          }
        }

        throw (new OverflowException());
      }
      return _Sd_Result;
    }
  }
}

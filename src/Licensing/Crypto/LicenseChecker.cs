/*
 * Checks license keys against two strings. Modulus and exponent text come from an
 * AssemblyRegistrationAttribute on the assembly that GetCallingAssembly returns when the type is
 * first used, with built-in defaults when there is none, and SetKeys can replace them. IsValid
 * cleans the key, reads it as base 36 and raises it to the exponent modulo the modulus. The
 * resulting bytes must equal the KeyDeriver output of the two strings with its leading zero bytes
 * left out.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Licensing.Crypto {
  /// <summary>
  /// 主序列号验证类。
  /// </summary>
  internal class LicenseChecker {
    #region Sd-方法

    static LicenseChecker() {
      LoadFromAssembly();
    }

    public static void LoadFromAssembly() {
      Assembly _Sd_Assembly = Assembly.GetCallingAssembly();
      Object[] _Sd_Attributes = _Sd_Assembly.GetCustomAttributes(typeof(AssemblyRegistrationAttribute), true);

      if (_Sd_Attributes == null || _Sd_Attributes.Length == 0) {
        // -- 使用默认值
        modulus = "84961dfaf17dfcc472a126a206c647d5";
        // Both default strings, like the attribute values, are later parsed as hexadecimal in
        // VerifyKey.
        exponent = "1000100101";
        return;
      }
      AssemblyRegistrationAttribute _Sd_Registration = (AssemblyRegistrationAttribute)_Sd_Attributes[0];
      modulus = _Sd_Registration.Modulo;
      exponent = _Sd_Registration.Exp;
    }

    /// <summary>
    /// The new values take effect on the next IsValid call, and they are parsed as hexadecimal like
    /// the attribute values.
    /// </summary>
    public static void SetKeys(string newModulus, string newExponent) {
      modulus = newModulus;
      exponent = newExponent;
    }

    private static bool VerifyKey(string licenseKey, string firstPart, string secondPart, string exponentText, string modulusText) {
      // This is where the key is read in base 36 and the exponent and modulus in base 16.
      BigNumber _Sd_BigInt = new BigNumber(NormalizeKey(licenseKey), 36);
      BigNumber _Sd_BigInt2 = new BigNumber(exponentText, 16);
      BigNumber _Sd_BigInt3 = new BigNumber(modulusText, 16);

      byte[] _Sd_Bytes = _Sd_BigInt.ModPow(_Sd_BigInt2, _Sd_BigInt3).ToBytes();

      byte[] _Sd_Source = KeyDeriver.DeriveKey(firstPart, secondPart);

      // ToBytes drops leading zero bytes, so the derived key's leading zeros are skipped before
      // the comparison. For example, 00 00 followed by 6 bytes must match a 6-byte result.
      int _Sd_IndexOfNonZero = 0;

      while (_Sd_Source[_Sd_IndexOfNonZero] == 0) {
        _Sd_IndexOfNonZero++;
      }

      if (_Sd_Source.Length != _Sd_Bytes.Length + _Sd_IndexOfNonZero) {
        return false;
      }

      for (int _Sd_i = _Sd_IndexOfNonZero; _Sd_i < _Sd_Source.Length; _Sd_i++) {
        if (_Sd_Source[_Sd_i] != _Sd_Bytes[_Sd_i - _Sd_IndexOfNonZero]) {
          return false;
        }
      }

      return true;
    }

    #endregion

    #region Sd-属性

    /// <summary>
    /// 模。
    /// </summary>
    private static String modulus;

    /// <summary>
    /// 公开密钥指数。
    /// </summary>
    private static String exponent;

    #endregion

    public static bool IsValid(String licenseKey, String firstPart, String secondPart) {
      // The arguments go in exponent, modulus order, which matches VerifyKey's parameters.
      return VerifyKey(licenseKey, firstPart, secondPart, exponent, modulus);
    }

    /// <summary>
    /// Leading characters are skipped until the first non-zero digit. After that, only Digits
    /// characters are kept and uppercased, so "00-ab-12" becomes "AB12". An empty or all-zero key
    /// gives "0".
    /// </summary>
    private static String NormalizeKey(String licenseKey) {
      StringBuilder _Sd_Temp = new StringBuilder();

      int _Sd_TempPos = 0;
      char _Sd_Temp2;

      while (_Sd_TempPos < licenseKey.Length) {
        _Sd_Temp2 = Char.ToUpper(licenseKey[_Sd_TempPos]);

        if (_Sd_Temp2 != '0' && BigNumber.Digits.IndexOf(_Sd_Temp2) >= 0) {
          break;
        }

        _Sd_TempPos++;
      }

      while (_Sd_TempPos < licenseKey.Length) {
        _Sd_Temp2 = Char.ToUpper(licenseKey[_Sd_TempPos]);

        if (BigNumber.Digits.IndexOf(_Sd_Temp2) >= 0) {
          _Sd_Temp.Append(_Sd_Temp2);
        }

        _Sd_TempPos++;
      }

      if (_Sd_Temp.Length == 0) {
        return "0";
      }

      return _Sd_Temp.ToString();
    }
  }
}

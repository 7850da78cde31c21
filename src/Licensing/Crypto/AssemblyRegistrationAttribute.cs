/*
 * Assembly-level attribute that carries modulus and exponent text. LicenseChecker reads the first
 * one it finds.
 */
using System;
using System.Windows.Forms;
using App.Events;

namespace Licensing.Crypto {
  [AttributeUsage(AttributeTargets.Assembly)]
  internal class AssemblyRegistrationAttribute : Attribute {
    public AssemblyRegistrationAttribute(String modulo, String exponent) {
      Modulo = modulo;
      Exp = exponent;
    }

    public string Modulo { get; set; }

    public string Exp { get; set; }
  }
}

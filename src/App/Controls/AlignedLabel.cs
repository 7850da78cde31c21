using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace App.Controls {
  internal class AlignedLabel : Label, IValueHolder {
    const ContentAlignment DefaultTextAlign = ContentAlignment.TopRight;

    /// <summary>
    /// Sets the alignment the DefaultValue attribute declares, so the designer leaves it out of
    /// generated code.
    /// </summary>
    public AlignedLabel() {
      this.TextAlign = ContentAlignment.TopRight;
    }

    [DefaultValue(ContentAlignment.TopRight)]
    public new ContentAlignment TextAlign {
      get {
        return base.TextAlign;
      }
      set {
        base.TextAlign = value;
      }
    }

    [Obfuscation]
    public object Value {
      get {
        return Text;
      }
      set {
        // A null value clears the text; any other value is shown through ToString.
        Text = value == null ? null : value.ToString();
      }
    }
  }
}

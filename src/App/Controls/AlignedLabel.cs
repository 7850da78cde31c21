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

    /// <summary>
    /// Draws the text itself: Mono's Label leaves out any line that does not fit its height whole,
    /// which hides the text of the designer's 13-pixel labels under Mono's fonts.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      int align = (int)TextAlign;
      using (StringFormat format = new StringFormat())
      using (Brush brush = new SolidBrush(ForeColor)) {
        format.Alignment = (align & 0x444) != 0 ? StringAlignment.Far : (align & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Near;
        format.LineAlignment = align >= 0x100 ? StringAlignment.Far : align >= 0x10 ? StringAlignment.Center : StringAlignment.Near;
        e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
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

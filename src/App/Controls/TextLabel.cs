/*
 * Label control that draws its own background and text. When the parent can paint (IPainter), the
 * parent's backdrop for this area is rendered first; otherwise BackColor fills it. Changes to the
 * text, font or alignment repaint at once, and with AutoSizeToText set the width follows the
 * measured text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace App.Controls {
  internal class TextLabel : Control, IValueHolder {
    const StringAlignment DefaultAlignment = StringAlignment.Near;
    StringFormat format;
    bool autoSizeToText = false;

    public TextLabel() {
      // NoClip lets the glyphs run past the layout rectangle instead of being cut off at it.
      format = new StringFormat(StringFormatFlags.NoClip);
      format.Alignment = StringAlignment.Near;
      format.LineAlignment = StringAlignment.Near;
    }

    [DefaultValue(false)]
    public bool AutoSizeToText {
      get {
        return autoSizeToText;
      }
      set {
        autoSizeToText = value;
        UpdateSize();
      }
    }

    [DefaultValue(StringAlignment.Near)]
    public StringAlignment HorizontalAlignment {
      get {
        return format.Alignment;
      }
      set {
        format.Alignment = value;
        Refresh();
      }
    }

    protected override void OnTextChanged(System.EventArgs e) {
      base.OnTextChanged(e);
      Refresh();
      UpdateSize();
    }

    [Obfuscation]
    public new Font Font {
      get {
        return base.Font;
      }
      set {
        base.Font = value;
        Refresh();
        UpdateSize();
      }
    }

    void UpdateSize() {
      if (!string.IsNullOrEmpty(Text) && autoSizeToText) {
        using (Graphics graphics = CreateGraphics()) {
          SizeF textSize = graphics.MeasureString(Text, Font);
          // The width is the measured text plus two pixels, truncated, and the height is kept as
          // it is.
          int width = (int)(textSize.Width + 2);
          switch (HorizontalAlignment) {
            case StringAlignment.Far:
              // Far alignment keeps the right edge fixed: a width of 100 at X 50 that shrinks to
              // 62 moves X to 88, so the label still ends at 150.
              Location = new Point(Location.X + ClientSize.Width - width, Location.Y);
              break;
          }
          ClientSize = new Size(width, ClientSize.Height);
        }
      }
    }

    [DefaultValue(StringAlignment.Near)]
    public StringAlignment VerticalAlignment {
      get {
        return format.LineAlignment;
      }
      set {
        format.LineAlignment = value;
        Refresh();
      }
    }

    [Obfuscation]
    public object Value {
      get {
        return Text;
      }
      set {
        Text = value == null ? null : value.ToString();
      }
    }

    /// <summary>
    /// This is left empty because OnPaint covers the whole client area itself.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e) {
    }

    protected override void OnPaint(PaintEventArgs e) {
      Graphics graphics = e.Graphics;
      using (SolidBrush textBrush = new SolidBrush(ForeColor)) {
        Rectangle bounds = ClientRectangle;

        IPainter parent = Parent as IPainter;
        if (parent != null) {
          // The backdrop and the text are drawn into an offscreen bitmap first and reach the
          // screen in one DrawImage; the parent paints at this label's Location offset.
          using (Bitmap buffer = new Bitmap(bounds.Width, bounds.Height)) {
            using (Graphics bufferGraphics = Graphics.FromImage(buffer)) {
              parent.Paint(bufferGraphics, bounds, Location);
              bufferGraphics.DrawString(Text, Font, textBrush, bounds, format);
            }
            graphics.DrawImage(buffer, 0, 0);
          }
        } else {
          using (SolidBrush backBrush = new SolidBrush(BackColor)) {
            graphics.FillRectangle(backBrush, bounds);
          }
          graphics.DrawString(Text, Font, textBrush, bounds, format);
        }
      }
    }
  }
}

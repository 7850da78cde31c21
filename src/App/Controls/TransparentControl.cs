/*
 * Control whose background is painted by an IPainter parent at the control's own location, falling
 * back to ordinary background painting otherwise.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls {
  internal class TransparentControl : Control {
    protected override void OnPaintBackground(PaintEventArgs e) {
      IPainter parent = Parent as IPainter;
      if (parent != null) {
        parent.Paint(e.Graphics, ClientRectangle, Location);
      } else {
        base.OnPaintBackground(e);
      }
    }
  }
}

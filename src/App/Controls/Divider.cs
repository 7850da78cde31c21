/*
 * Horizontal one-pixel black rule: every resize forces the height back to one pixel, and painting
 * draws a single line across the top row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls {
  internal class Divider : Control {
    const int LineHeight = 1;

    protected override void OnResize(System.EventArgs e) {
      base.OnResize(e);
      if (Height != LineHeight) {
        Height = LineHeight;
      }
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      using (Pen pen = new Pen(Color.Black, 1f)) {
        e.Graphics.DrawLine(pen, 0, 0, ClientSize.Width, 0);
      }
    }
  }
}

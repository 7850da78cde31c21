using System;
using System.Drawing;
using System.Windows.Forms;
using App.Base;

namespace App.Controls {
  /// <summary>
  /// Background panel that other see-through controls ask to paint their backdrop. The scaled
  /// bitmap is cached until the image or size changes.
  /// </summary>
  internal class ImagePanel : Panel, IPainter {
    Bitmap scaledImage;
    Image backgroundImage;

    /// <summary>
    /// Called by the designer code after ResumeLayout; there is nothing left to lay out.
    /// </summary>
    public void CompleteLayout() {
    }

    public Image BackgroundImage {
      get {
        return backgroundImage;
      }
      set {
        backgroundImage = value;
        ClearScaledImage();
      }
    }

    void ClearScaledImage() {
      if (scaledImage != null) {
        scaledImage.Dispose();
        scaledImage = null;
      }
    }

    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      ClearScaledImage();
      Refresh();
    }

    public void Paint(Graphics graphics, Rectangle bounds, Point offset) {
      // An empty area is skipped, which also avoids resampling to a zero-sized bitmap.
      if (bounds.Width == 0 || bounds.Height == 0) {
        return;
      }

      // The parent is drawn first so a partly transparent image blends over whatever lies behind
      // this panel.
      IPainter parent = Parent as IPainter;
      if (parent != null) {
        parent.Paint(graphics, bounds, new Point(Location.X + offset.X, Location.Y + offset.Y));
      }

      // The scaled copy is built at the panel's size, since the requested area is cut out of it
      // by position, and reused until the image or the size changes.
      if (scaledImage == null && backgroundImage != null) {
        using (Bitmap source = new Bitmap(backgroundImage)) {
          scaledImage = ImageOps.ResampleLanczos(source, ClientSize.Width, ClientSize.Height);
        }
      }
      if (scaledImage != null) {
        graphics.DrawImage(scaledImage, new Rectangle(0, 0, bounds.Width, bounds.Height), new Rectangle(bounds.X + offset.X, bounds.Y + offset.Y, bounds.Width, bounds.Height), GraphicsUnit.Pixel);
      }
      // Only with no parent painter and no image does the stock background fill run.
      if (parent == null && scaledImage == null) {
        base.OnPaintBackground(new PaintEventArgs(graphics, bounds));
      }
    }

    protected override void OnPaintBackground(PaintEventArgs e) {
      Paint(e.Graphics, ClientRectangle, new Point(0, 0));
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        ClearScaledImage();
      }

      base.Dispose(disposing);
    }
  }
}

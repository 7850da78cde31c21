/*
 * Paints the control without flicker by composing each clip area off screen. The backdrop comes
 * from the parent's own painting when the parent is an IPainter, and from BackColor otherwise.
 * Subclasses then draw onto that image through PaintContent, and the result is drawn at the clip
 * origin.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Base;

namespace App.Controls {
    internal class BackdropControl : Control {

        protected override void OnPaintBackground(PaintEventArgs pe) {
            // empty to avoid flicker
        }

        protected override void OnPaint(PaintEventArgs pe) {
            PaintImpl(pe.Graphics, pe.ClipRectangle.Left, pe.ClipRectangle.Top, pe.ClipRectangle.Width, pe.ClipRectangle.Height);
        }

        private void PaintImpl(Graphics g, int x, int y, int width, int height) {
            // An empty clip has nothing to draw, and a Bitmap cannot be created with a zero width
            // or height.
            if (width == 0 || height == 0)
                return;
            RgbImage coloredBitmap;
            IPainter parent = Parent as IPainter;
            if (parent != null) {
                using (Bitmap bmp = new Bitmap(width, height)) {
                    using (Graphics bmpGfx = Graphics.FromImage(bmp)) {
                        // The rectangle is in this control's client coordinates, and Location is
                        // passed along with it.
                        parent.Paint(bmpGfx, new Rectangle(x, y, width, height), Location);
                    }
                    coloredBitmap = RgbImage.FromBitmap(bmp);
                }
            }
            else {
                // if there is no desired parent, we simply fill contol's background with its own "BackColor"
                coloredBitmap = RgbImage.Create(width, height);
                Pixel c = new Pixel(BackColor.R, BackColor.G, BackColor.B);
                for (int i = 0; i < coloredBitmap.Width; i++)
                    for (int j = 0; j < coloredBitmap.Height; j++)
                        coloredBitmap.SetColor(i, j, c);
            }
            // Pixel (0,0) of the image is client point (x,y), so overrides subtract x and y when
            // placing content.
            PaintContent(coloredBitmap, x, y, width, height);
            using (Bitmap bmp = coloredBitmap.ToBitmap()) {
                g.DrawImage(bmp, x, y);
            }
        }

        /// <summary>
        /// The base draws nothing, so only the backdrop is shown.
        /// </summary>
        protected virtual void PaintContent(RgbImage coloredBitmap, int x, int y, int width, int height) {
        }
    }
}

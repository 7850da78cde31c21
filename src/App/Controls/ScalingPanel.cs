/*
 * Image panel that scales its children's fonts with its own size. ResumeLayout records the client
 * size and each child's font size, and each later resize applies the smaller of the height and
 * width ratios to those recorded sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls {
  internal class ScalingPanel : ImagePanel {
    readonly Dictionary<Control, float> originalFontSizes;
    float originalHeight;
    float originalWidth;

    public ScalingPanel() {
      originalFontSizes = new Dictionary<Control, float>();
    }

    /// <summary>
    /// Fonts are rescaled only after ResumeLayout has recorded a reference size; before that both
    /// sizes are zero and the fonts are left as they are.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      if (originalHeight == 0 || originalWidth == 0) {
        base.OnResize(e);
        return;
      }

      Size size = ClientSize;
      float heightRatio = size.Height / originalHeight;
      float widthRatio = size.Width / originalWidth;
      // For example, a recorded size of 400×300 and a new size of 800×450 give ratios of 2 and
      // 1.5, so a 10-point font becomes 15 points.
      float scale = Math.Min(heightRatio, widthRatio);
      foreach (Control control in Controls) {
        // Every child must have been present at the last ResumeLayout, or this lookup throws; a
        // result of 5 points or less leaves the font unchanged.
        float fontSize = originalFontSizes[control] * scale;
        if (fontSize > 5 && fontSize != control.Font.Size) {
          control.Font = new Font(control.Font.Name, fontSize, control.Font.Style);
        }
      }

      base.OnResize(e);
    }

    /// <summary>
    /// Because this method hides the base one, sizes are recorded only when it is called through a
    /// ScalingPanel reference.
    /// </summary>
    public new void ResumeLayout(bool performLayout) {
      originalHeight = ClientSize.Height;
      originalWidth = ClientSize.Width;
      originalFontSizes.Clear();
      foreach (Control control in Controls) {
        originalFontSizes.Add(control, control.Font.Size);
      }

      base.ResumeLayout(performLayout);
    }
  }
}

/*
 * Clickable image control that paints through BackdropControl's PaintContent hook, choosing among
 * a disabled, a pressed and a normal image, each resampled to the client size and cached until its
 * source image or the size changes. Mouse down and mouse up set and clear the pressed state and
 * repaint, and a click raises Execute. The enabled state combines two flags, one set through
 * Enabled and one set by SetCanExecute, and the combined value is also pushed into the base
 * control. When no disabled image is supplied, one is derived from the scaled normal image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Base;

namespace App.Controls {
  internal class ImageButton : BackdropControl, IExecutableCommand {
    bool isPressed;
    bool isEnabled = true;
    bool canExecute = true;
    /// <summary>
    /// These caches are sized to ClientSize, and null means stale, so the next paint rebuilds them.
    /// </summary>
    ArgbImage scaledNormal;
    ArgbImage scaledPressed;
    ArgbImage scaledDisabled;

    public event EventHandler Execute;

    public ImageButton() {
      Size = new Size(100, 50);
    }

    public ArgbImage NormalImage {
      get {
        return normalImage;
      }
      set {
        normalImage = value;
        scaledNormal = null;
        // The disabled cache may be derived from the normal image, so it is dropped along with it.
        scaledDisabled = null;
      }
    }
    ArgbImage normalImage;

    public ArgbImage PressedImage {
      get {
        return pressedImage;
      }
      set {
        pressedImage = value;
        scaledPressed = null;
        scaledDisabled = null;
      }
    }
    ArgbImage pressedImage;

    public ArgbImage DisabledImage {
      get {
        return disabledImage;
      }
      set {
        disabledImage = value;
        scaledDisabled = null;
      }
    }
    ArgbImage disabledImage;

    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      scaledNormal = null;
      scaledPressed = null;
      scaledDisabled = null;
    }

    /// <summary>
    /// Both caches are rebuilt together, so asking for either one refreshes the other as well, and
    /// a missing source leaves its cache null.
    /// </summary>
    void ScaleImages() {
      if (normalImage != null) {
        scaledNormal = ImageOps.ResampleLanczos(normalImage, ClientSize.Width, ClientSize.Height);
      }
      if (pressedImage != null) {
        scaledPressed = ImageOps.ResampleLanczos(pressedImage, ClientSize.Width, ClientSize.Height);
      }
    }

    ArgbImage GetDisabledImage() {
      if (scaledDisabled == null) {
        if (disabledImage != null) {
          scaledDisabled = ImageOps.ResampleLanczos(disabledImage, ClientSize.Width, ClientSize.Height);
        } else if (ScaledNormalImage != null) {
          // The copy keeps the cached normal image intact; contrast is lowered first, then
          // brightness is raised and lowered slightly again.
          ArgbImage dimmed = (ArgbImage)ScaledNormalImage.Clone();
          ImageOps.AdjustContrast(dimmed, -.55);
          ImageOps.AdjustBrightness(dimmed, .45);
          ImageOps.AdjustBrightness(dimmed, -.03);
          scaledDisabled = dimmed;
        }
      }
      return scaledDisabled;
    }

    ArgbImage ScaledNormalImage {
      get {
        if (scaledNormal == null) {
          ScaleImages();
        }
        return scaledNormal;
      }
    }

    ArgbImage ScaledPressedImage {
      get {
        if (scaledPressed == null) {
          ScaleImages();
        }
        return scaledPressed;
      }
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      base.OnMouseDown(e);
      isPressed = true;
      Refresh();
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);
      isPressed = false;
      Refresh();
    }

    protected override void OnEnabledChanged(EventArgs e) {
      base.OnEnabledChanged(e);
      Refresh();
    }

    protected override void PaintContent(RgbImage canvas, int x, int y, int width, int height) {
      ArgbImage image = null;
      // The disabled image comes first, then the pressed image, then the normal one, and each step
      // falls through when the one before it yields null.
      if (!Enabled) {
        image = GetDisabledImage();
      }
      if (image == null && isPressed) {
        image = ScaledPressedImage;
      }
      if (image == null) {
        image = ScaledNormalImage;
      }
      if (image != null) {
        image.Blend(canvas, 0, 0, x, y, width, height);
      }
      // With no image at all, a black frame is drawn only on the sides of this region that lie on
      // the control's own edges, so a partial repaint draws no lines inside the control.
      if (image == null) {
        Pixel black = new Pixel(0, 0, 0);
        for (int column = 0; column < width; column++) {
          if (y == 0) {
            canvas.SetColor(column, 0, black);
          }
          if (y + height == ClientSize.Height) {
            canvas.SetColor(column, height - 1, black);
          }
        }
        for (int row = 0; row < height; row++) {
          if (x == 0) {
            canvas.SetColor(0, row, black);
          }
          if (x + width == ClientSize.Width) {
            canvas.SetColor(width - 1, row, black);
          }
        }
      }
    }

    [System.Reflection.Obfuscation]
    public new bool Enabled {
      get {
        // For example, setting Enabled to true and then calling SetCanExecute(false) still reads
        // false here.
        return isEnabled && canExecute;
      }
      set {
        isEnabled = value;
        // The combined value goes into the base control, so input is blocked whenever either flag
        // is off.
        base.Enabled = Enabled;
      }
    }

    protected override void OnClick(EventArgs e) {
      base.OnClick(e);
      RaiseExecute();
    }

    protected virtual void RaiseExecute() {
      if (Execute != null) {
        Execute(this, EventArgs.Empty);
      }
    }

    public void SetCanExecute(bool canExecute) {
      this.canExecute = canExecute;
      base.Enabled = Enabled;
    }
  }
}

using System;
using System.Windows.Forms;

namespace App.Controls {
  /// <summary>
  /// Push button that runs a bound command: a click raises Execute, and the command's can-execute
  /// state enables or disables it.
  /// </summary>
  internal class ButtonControl : Button, IExecutableCommand {
    public event EventHandler Execute;

    /// <summary>
    /// Designer flags kept as plain values; the stock button look is used whatever they hold.
    /// </summary>
    public bool UseSkin { get; set; }

    public bool DefaultButton { get; set; }

    public bool IsExecuting { get; set; }

    protected override void OnClick(EventArgs e) {
      base.OnClick(e);
      if (Execute != null) {
        Execute(this, EventArgs.Empty);
      }
    }

    public void SetCanExecute(bool canExecute) {
      Enabled = canExecute;
    }
  }
}

/*
 * Wraps a WinForms form as a dialog presenter: Open runs it as the application's main message
 * loop, while GetResult shows it modally and maps the outcome to Accepted or Cancelled. The OK and
 * Cancel commands set DialogResult before closing, and that value is what ShowDialog then returns.
 * The constructor turns the minimize box off.
 */
#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace App.Base {
  class DialogFormBase : global::System.Windows.Forms.Form, Common.Dialogs.IPresenter {
    public void Open() {
      Application.Run(this);
    }

    /// <summary>
    /// Only OK and Cancel are mapped; any other value, such as None or Retry, throws
    /// ArgumentException.
    /// </summary>
    static Common.Dialogs.FileDialogResult ToDialogResult(DialogResult dialogResult) {
      switch(dialogResult) {
        case DialogResult.OK:
          return Common.Dialogs.FileDialogResult.Accepted;
        case DialogResult.Cancel:
          return Common.Dialogs.FileDialogResult.Cancelled;
        default:
          throw new ArgumentException("dialogResult");
      }
    }

    /// <summary>
    /// Hides the base property so the designer treats false as the default, which matches what the
    /// constructor sets.
    /// </summary>
    [System.ComponentModel.DefaultValue(false)]
    public new bool MinimizeBox {
      get { return base.MinimizeBox; }
      set { base.MinimizeBox = value; }
    }

    private string title;
    public string Title {
      get { return title; }
      set {
        title = value;
      }
    }

    public System.Windows.Input.IRelayCommand CreateOkCommand() {
      return new Common.Dialogs.RelayCommand(new Common.Dialogs.SimpleAction(() => {
        // DialogResult is set first so that a pending ShowDialog in GetResult returns OK rather
        // than the Cancel a plain close would leave.
        DialogResult = DialogResult.OK;
        base.Close();
      }), null);
    }

    public System.Windows.Input.IRelayCommand CreateCancelCommand() {
      return new Common.Dialogs.RelayCommand(new Common.Dialogs.SimpleAction(() => {
        DialogResult = DialogResult.Cancel;
        base.Close();
      }), null);
    }

    public new void Close() {
      base.Close();
    }

    Common.Dialogs.FileDialogResult Common.Dialogs.IPresenter.GetResult() {
      return ToDialogResult(ShowDialog());
    }

    public void Reset() {
      base.Close();
    }

    /// <summary>
    /// Called by the designer code after ResumeLayout; there is nothing left to lay out.
    /// </summary>
    public void CompleteLayout() {

    }

    public DialogFormBase() : base() {
      MinimizeBox = false;
    }
  }
}

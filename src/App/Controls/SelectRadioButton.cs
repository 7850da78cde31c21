/*
 * Radio button that exposes its checked state as IsSelected and raises IsSelectedChanged after
 * every Checked change. It also carries a Payload plus AutoSize and IsEmphasized values, which
 * this class only stores.
 */
using System;
using System.Windows.Forms;

namespace App.Controls {
  internal class SelectRadioButton : RadioButton, ISelectableItem {
    public event EventHandler IsSelectedChanged;

    public object Payload {
      get;
      set;
    }

    protected virtual void RaiseIsSelectedChanged() {
      if (IsSelectedChanged != null) {
        IsSelectedChanged(this, EventArgs.Empty);
      }
    }

    protected override void OnCheckedChanged(System.EventArgs e) {
      base.OnCheckedChanged(e);
      RaiseIsSelectedChanged();
    }

    public bool IsSelected {
      get {
        return base.Checked;
      }
      set {
        base.Checked = value;
      }
    }

    public bool AutoSize {
      get;
      set;
    }

    public bool IsEmphasized {
      get;
      set;
    }
  }
}

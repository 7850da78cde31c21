using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls {
  /// <summary>
  /// Drop-down list whose Value is the selected item's ValueMember; choosing an item reports a
  /// change of Value.
  /// </summary>
  internal class ChoiceComboBox : ComboBox, IValueHolder, INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;

    public ChoiceComboBox() {
      DropDownStyle = ComboBoxStyle.DropDownList;
    }

    public object Value {
      get {
        return SelectedValue;
      }
      set {
        SelectedValue = value;
      }
    }

    protected override void OnSelectedValueChanged(EventArgs e) {
      base.OnSelectedValueChanged(e);
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs("Value"));
      }
    }
  }
}

/*
 * Menu item that raises Execute on every click and exposes its check state as Value for binding.
 * Its constructors either attach child items in the order given or wire a command and a bound
 * property through BindingHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace App.Controls {
  internal class MenuCommand : MenuItem, IExecutableCommand, IValueHolder {
    public event EventHandler Execute;

    public MenuCommand() {
    }

    public MenuCommand(string text) {
      Text = text;
    }

    public MenuCommand(string text, System.Windows.Input.IRelayCommand command) : this(text) {
      BindingHelper.BindCommand(this, command);
    }

    public MenuCommand(string text, System.Windows.Input.IRelayCommand command, INotifyPropertyChanged source, string propertyName) : this(text) {
      BindingHelper.BindCommand(this, command);
      BindingHelper.BindValues(source, new Dictionary<object, string> { { this, propertyName } });
    }

    public MenuCommand(string text, params MenuCommand[] items) {
      Text = text;
      for (int i = 0; i < items.Length; i++) {
        MenuItems.Add(items[i]);
      }
    }

    public MenuCommand(string text, IEnumerable<MenuCommand> items) {
      Text = text;
      foreach (MenuCommand item in items) {
        MenuItems.Add(item);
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

    /// <summary>
    /// The command's availability maps straight onto the item's Enabled state.
    /// </summary>
    public void SetCanExecute(bool canExecute) {
      Enabled = canExecute;
    }

    [Obfuscation]
    public object Value {
      get {
        return Checked;
      }
      // Value must be a boxed bool: null throws a NullReferenceException, and any other type
      // throws an InvalidCastException.
      set {
        Checked = (bool)value;
      }
    }
  }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using App.Base;

namespace App.Controls {
  /// <summary>
  /// Binds presenter properties to control properties by name, and commands to the controls that
  /// run them. Bindings are dropped when their control is disposed.
  /// </summary>
  internal static class BindingHelper {
    /// <summary>
    /// Binds the Value of each control to the named presenter property, both ways.
    /// </summary>
    public static void BindValues(INotifyPropertyChanged source, IDictionary<object, string> targets, ValueBinding binding = null) {
      BindProperty("Value", source, targets, binding);
    }

    /// <summary>
    /// Sets the named property of each control from its presenter property now and on every
    /// PropertyChanged of the presenter. A control that raises PropertyChanged for that property
    /// writes its value back to a writable presenter property. Forward converts on the way to the
    /// control and Backward on the way back; a missing conversion passes the value unchanged.
    /// </summary>
    public static void BindProperty(string property, INotifyPropertyChanged source, IDictionary<object, string> targets, ValueBinding binding = null) {
      ValueTransform forward = binding == null ? null : binding.Forward;
      ValueTransform backward = binding == null ? null : binding.Backward;
      foreach (KeyValuePair<object, string> target in targets) {
        object control = target.Key;
        PropertyInfo controlProperty = control.GetType().GetProperty(property);
        PropertyInfo sourceProperty = source.GetType().GetProperty(target.Value);
        PropertyChangedEventHandler toControl = (sender, e) => {
          if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == sourceProperty.Name) {
            controlProperty.SetValue(control, Convert(forward, sourceProperty.GetValue(source, null)), null);
          }
        };
        toControl(source, new PropertyChangedEventArgs(null));
        source.PropertyChanged += toControl;
        WhenDisposed(control, delegate { source.PropertyChanged -= toControl; });
        INotifyPropertyChanged notifier = control as INotifyPropertyChanged;
        if (notifier != null && sourceProperty.CanWrite) {
          notifier.PropertyChanged += (sender, e) => {
            if (e.PropertyName == property) {
              sourceProperty.SetValue(source, Convert(backward, controlProperty.GetValue(control, null)), null);
            }
          };
        }
      }
    }

    public static void BindCommand(IDictionary<IExecutableCommand, IRelayCommand> commands) {
      foreach (KeyValuePair<IExecutableCommand, IRelayCommand> pair in commands) {
        BindCommand(pair.Key, pair.Value);
      }
    }

    /// <summary>
    /// The control runs the command when used, and follows its can-execute state from now on.
    /// </summary>
    public static void BindCommand(IExecutableCommand control, IRelayCommand command) {
      EventHandler update = (sender, e) => control.SetCanExecute(command.CanExecute());
      update(command, EventArgs.Empty);
      command.CanExecuteChanged += update;
      WhenDisposed(control, delegate { command.CanExecuteChanged -= update; });
      control.Execute += (sender, e) => command.Execute();
    }

    static object Convert(ValueTransform transform, object value) {
      return transform == null ? value : transform(value);
    }

    static void WhenDisposed(object control, EventHandler unbind) {
      Component component = control as Component;
      if (component != null) {
        component.Disposed += unbind;
      }
    }
  }
}

using System;
using System.Drawing;

namespace App.Controls {
  /// <summary>
  /// A control whose one bindable value is read and written as Value.
  /// </summary>
  internal interface IValueHolder {
    object Value { get; set; }
  }

  /// <summary>
  /// A control that runs a command: it raises Execute when used and is enabled or disabled by the
  /// command's can-execute state.
  /// </summary>
  internal interface IExecutableCommand {
    event EventHandler Execute;

    void SetCanExecute(bool canExecute);
  }

  /// <summary>
  /// A container that paints its surface for see-through children: the part at bounds, shifted by
  /// offset (the child's location), drawn at (0, 0) of graphics.
  /// </summary>
  internal interface IPainter {
    void Paint(Graphics graphics, Rectangle bounds, Point offset);
  }

  /// <summary>
  /// One choice of a group: its selection state, a change notice, and the value it stands for.
  /// </summary>
  internal interface ISelectableItem {
    event EventHandler IsSelectedChanged;

    bool IsSelected { get; set; }

    object Payload { get; }
  }
}

using System.Resources;
using System.Windows.Forms;

namespace App.Controls {
  /// <summary>
  /// Gives controls their texts from string resources, looked up as "key_ControlName".
  /// </summary>
  internal static class ControlRegistry {
    /// <summary>
    /// Sets the text of the control from the resource named by its Name, if there is one, and the
    /// texts of all its children under that key.
    /// </summary>
    public static void ApplyResources(Control control, ResourceManager resources) {
      ApplyResources(control, control.Name, resources);
    }

    /// <summary>
    /// The same under the given key, for a control whose texts are kept under another name.
    /// </summary>
    public static void ApplyResources(Control control, string key, ResourceManager resources) {
      string text = resources.GetString(key);
      if (text != null) {
        control.Text = text;
      }
      ApplyResourcesToControls(key, control.Controls, resources);
    }

    /// <summary>
    /// Sets the text of each control, and of the controls inside it, that has a resource named
    /// "key_ControlName"; the others keep theirs.
    /// </summary>
    public static void ApplyResourcesToControls(string key, Control.ControlCollection controls, ResourceManager resources) {
      foreach (Control control in controls) {
        string text = resources.GetString(key + "_" + control.Name);
        if (text != null) {
          control.Text = text;
        }
        ApplyResourcesToControls(key, control.Controls, resources);
      }
    }
  }
}

// TrialRegistrationForm names this namespace; nothing of it is used.
namespace App.Controls.Localization {
}

/*
 * Main menu that appends the given MenuCommand items in order, from its constructor or from
 * AddItems.
 */
using System.Windows.Forms;

namespace App.Controls {
  internal class MenuBar : MainMenu {
    public MenuBar() {
    }

    public MenuBar(params MenuCommand[] items) {
      AddItems(items);
    }

    public void AddItems(params MenuCommand[] items) {
      for (int i = 0; i < items.Length; i++) {
        MenuItems.Add(items[i]);
      }
    }
  }
}

/*
 * A single shared refreshable command whose Refresh ends the Windows Forms application.
 */
using System.Windows.Forms;
using App.Presentation;

namespace App.Base
{
    class ExitCommand : IRefreshable
    {
        public void Refresh()
        {
            Application.Exit();
        }

        public static readonly ExitCommand Instance = new ExitCommand();
    }
}

/*
 * Shows the wait cursor from construction until Dispose, which restores the cursor that was
 * current before. It is meant for a using block.
 */
using System;
using System.Windows.Forms;

namespace App.Base
{
    class WaitCursorScope : IDisposable
    {
        private Cursor old;
        public WaitCursorScope()
        {
            old = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }
        public void Dispose()
        {
            Cursor.Current = old;
        }
    }
}

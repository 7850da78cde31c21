/*
 * Shows modal message boxes for IMessageDialog through one shared Instance.
 */
using System;
using System.Windows.Forms;
using Common.Dialogs;

namespace App.Base
{
    class MessageBoxService : IMessageDialog
    {
        public static readonly IMessageDialog Instance = new MessageBoxService();

        #region IMessageDialog Members

        public void ShowInfo(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        public bool Confirm(string text, string caption)
        {
            // Returns true only when Yes is chosen.
            return (MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes);
        }

        public void ShowError(Exception error)
        {
            // Shows only the exception's Message, with no caption or icon. ShowWarning likewise
            // shows bare text.
            MessageBox.Show(error.Message);
        }

        public void ShowWarning(string text)
        {
            MessageBox.Show(text);
        }

        #endregion
    }
}

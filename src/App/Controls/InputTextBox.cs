/*
 * A text box exposes its text as an untyped Value and raises a Value change notification whenever
 * the text changes, so callers can work with it through IValueHolder and INotifyPropertyChanged.
 * While it has focus it turns a soft input panel on, and it turns the panel off when focus leaves.
 * The panel is created on first focus and released in Dispose.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace App.Controls
{
    internal class InputTextBox : TextBox, INotifyPropertyChanged, IValueHolder
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The notification is raised after the base handler, so listeners that read Value see
            // the new text. Setting Value also arrives here, because it assigns Text.
            this.RaisePropertyChanged("Value");
        }

        [Obfuscation(Exclude = true)]
        public object Value
        {
            get
            {
                return base.Text;
            }
            set
            {
                // A null value is stored as null rather than turned into a string. Any other
                // object is stored through ToString, so setting 5 reads back as the string "5".
                base.Text = ((value == null) ? null : value.ToString());
            }
        }

        private InputPanel SoftInputPanel
        {
            get
            {
                if (this.inputPanel == null)
                {
                    this.inputPanel = new InputPanel();
                }
                return this.inputPanel;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            this.SoftInputPanel.Enabled = true;
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            this.SoftInputPanel.Enabled = false;
            base.OnLostFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.inputPanel != null)
            {
                this.inputPanel.Dispose();
                // The field is cleared so that a later focus event builds a new panel instead of
                // reusing the disposed one.
                this.inputPanel = null;
            }
            base.Dispose(disposing);
        }

        private InputPanel inputPanel;
    }
}

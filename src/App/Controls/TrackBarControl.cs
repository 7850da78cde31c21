/*
 * A track bar exposes its integer position through IValueHolder as an object and raises a Value
 * notification when the position changes. The notification comes from both the OnValueChanged
 * override and a ValueChanged handler added in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace App.Controls
{
    internal class TrackBarControl : TrackBar, IValueHolder, ISupportInitialize, INotifyPropertyChanged
    {     
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Mono's TrackBar raises ValueChanged without calling OnValueChanged, so the Value
        /// notification is also sent from the event; under .NET it is then sent twice.
        /// </summary>
        public TrackBarControl()
        {
            this.ValueChanged += delegate { this.RaisePropertyChanged("Value"); };
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            this.RaisePropertyChanged("Value");
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [Obfuscation(Exclude = true)]
        object IValueHolder.Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // The cast unboxes, so only a boxed int is accepted; null or a boxed long throws
                // InvalidCastException. The base Value setter checks the value against Minimum and
                // Maximum.
                base.Value = (int)value;
            }
        }

        /// <summary>
        /// Both initialization hooks are empty, so BeginInit and EndInit neither defer nor suppress
        /// change notifications.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}

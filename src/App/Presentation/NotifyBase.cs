using System.ComponentModel;

namespace App.Presentation
{
    /// <summary>
    /// Base of the presenters: raises PropertyChanged for the bindings of the views.
    /// </summary>
    internal class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

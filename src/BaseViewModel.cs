/*
 * Base of the view models. OnPropertyChanged raises PropertyChanged with the given property name,
 * and does nothing when no handler is subscribed.
 */
using System.ComponentModel;

namespace BootLoader.ViewModel
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

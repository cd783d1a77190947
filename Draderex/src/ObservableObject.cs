using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Draderex
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged, and lets a view model rebuild its texts
    /// when the culture changes.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableObject(bool listenCultureChanges = false)
        {
        }

        protected virtual void OnCultureChanged(CultureInfo culture)
        {
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

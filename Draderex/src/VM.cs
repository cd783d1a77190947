/*
 * Holds two bindable values, a Thickness padding and a system-padding flag that starts true, and
 * raises PropertyChanged after every set so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Binding context of WelcomePagePopup: the padding values its timers change.
    /// </summary>
    public class VM : INotifyPropertyChanged
    {
        private Thickness padding;
        private bool isSystemPadding = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public Thickness Padding
        {
            get { return padding; }
            set { padding = value; OnPropertyChanged(); }
        }

        public bool IsSystemPadding
        {
            get { return isSystemPadding; }
            set { isSystemPadding = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter raises the event
        /// for itself without a string literal. It fires even when the new value equals the old
        /// one.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

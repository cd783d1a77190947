// Stand-in for the Android animation ticker (Xamarin.Forms.Platform.Android): animation frames come from the main loop's clock.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessTicker : Ticker
    {
        public bool IsRunning { get; private set; }

        public HeadlessTicker()
        {
            MainLoop.SetTicker(this);
        }

        protected override void EnableTimer()
        {
            IsRunning = true;
        }

        protected override void DisableTimer()
        {
            IsRunning = false;
        }

        internal void Frame(long milliseconds)
        {
            SendSignals(milliseconds);
        }
    }
}

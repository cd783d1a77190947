// Stand-in for the Android main looper's SynchronizationContext (Xamarin.Android): awaits on the main thread resume through the main loop.
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    sealed class MainLoopSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            MainLoop.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (MainLoop.IsMainThread)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim(false))
            {
                MainLoop.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override void OperationStarted() => MainLoop.OperationStarted();

        public override void OperationCompleted() => MainLoop.OperationCompleted();

        public override SynchronizationContext CreateCopy() => this;
    }
}

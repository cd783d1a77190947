using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Binding context of WalkthroughPage: the skip (CloseCommand) and next (NextCommand) taps of
    /// each step run the page's close and go-to-next-step actions.
    /// </summary>
    public class WalkthroughViewModel
    {
        public WalkthroughViewModel(Func<Task> close, Func<Task> goToStep)
        {
            CloseCommand = new Command(async () => await close());
            NextCommand = new Command(async () => await goToStep());
        }

        public ICommand CloseCommand { get; }

        public ICommand NextCommand { get; }
    }
}

/*
 * Routes a chosen menu entry: it is announced through SampleCoordinator, then its own navigation
 * action runs if it has one; otherwise its page is created by reflection and either pushed modally
 * or passed to the root page's callback. A static helper runs an action on the main thread and
 * returns a task that finishes, or faults, with it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Opens the page of a menu entry: modal entries are pushed modally, the others become the
    /// root page's detail through the callback it hands in.
    /// </summary>
    public class NavigationService
    {
        readonly INavigation _navigation;
        readonly Action<Page, bool> _launchInDetail;

        public NavigationService(INavigation navigation, Action<Page, bool> launchInDetail)
        {
            _navigation = navigation;
            _launchInDetail = launchInDetail;
        }

        public async Task NavigateToSampleAsync(Sample sample)
        {
            // Raised before any check, so entries that end up opening nothing are still announced.
            SampleCoordinator.RaiseSampleSelected(sample);

            if (sample.CustomNavigation != null)
            {
                sample.CustomNavigation(_navigation);
                return;
            }
            if (sample.PageType == null || sample.PageType == typeof(RootPage))
            {
                return;
            }

            // PageType needs a public parameterless constructor; otherwise Activator throws and
            // the exception leaves this method.
            var page = (Page)Activator.CreateInstance(sample.PageType);
            if (sample.IsModal)
            {
                await _navigation.PushModalAsync(page);
            }
            else
            {
                _launchInDetail(page, true);
            }
        }

        public static Task BeginInvokeOnMainThreadAsync(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }
    }
}

/*
 * Forwards KeepScreenOn to the platform implementation resolved through DependencyService.
 */
using Xamarin.Forms;

namespace Draderex
{
	public class ScreenManager : IScreenManager
	{
		public void KeepScreenOn()
        {
			DependencyService.Get<IScreenManager>().KeepScreenOn();
        }
	}
}

/*
 * Forwards ScanAsync to the platform implementation from DependencyService and returns its task
 * unawaited.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
	public class QrCodeScanningService : IQrCodeScanningService
	{
		public Task<string> ScanAsync()
		{

			return DependencyService.Get<IQrCodeScanningService>().ScanAsync();

		}
	}
}

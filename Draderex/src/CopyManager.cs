/*
 * Forwards every ICopy call unchanged to the implementation resolved through Xamarin.Forms
 * DependencyService on each call, returning its results and letting its exceptions propagate.
 */
using static Draderex.App;
using Xamarin.Forms;

namespace Draderex
{
	public class CopyManager : ICopy
	{
		public string CopyFile(string filepath, string filename)
        {
			return DependencyService.Get<ICopy>().CopyFile(filepath,filename);
        }
		public void DeleteMedia(string path)
        {
			DependencyService.Get<ICopy>().DeleteMedia(path);
		}
		public string RotateImage(string path, string destinationpath)
        {
			return DependencyService.Get<ICopy>().RotateImage( path,  destinationpath);
		}
	}
}

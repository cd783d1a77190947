using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(Draderex.Droid.CopyDroid))]
namespace Draderex.Droid
{
    /// <summary>
    /// Copies of the pictures the camera or the gallery hands over, kept in App.destinationPath
    /// (the Media folder of the app's files), as name.jpg.
    /// </summary>
    public class CopyDroid : App.ICopy
    {
        public CopyDroid()
        {
            App.destinationPath = App.destinationPath ?? Path.Combine(FileManagerDroid.Home, "Media");
            Directory.CreateDirectory(App.destinationPath);
        }

        public string CopyFile(string filepath, string filename)
        {
            string destination = Path.Combine(App.destinationPath, filename.EndsWith(".jpg") ? filename : filename + ".jpg");
            File.Copy(filepath, destination, true);
            return destination;
        }

        public void DeleteMedia(string path)
        {
            File.Delete(path);
        }

        public string RotateImage(string path, string destinationpath)
        {
            File.Copy(path, destinationpath, true);
            return destinationpath;
        }
    }
}

/*
 * Maps a file name and a FolderType to a path under one home directory, with one subfolder per
 * enum member, and reads and writes text, log lines and bytes there. Every method except
 * LoadImage2 goes through GetCompletePath, which creates the subfolder on demand, so callers never
 * prepare folders. The text and image loads return null for an absent file instead of throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(Draderex.Droid.FileManagerDroid))]
namespace Draderex.Droid
{
    /// <summary>
    /// The app's files, kept under $DRADEREX_HOME (default ~/.draderex) in one folder per FolderType.
    /// </summary>
    public class FileManagerDroid : IFileManager
    {
        public static string Home
        {
            get
            {
                // An unset or empty variable falls back to a .draderex folder in the user profile.
                var home = Environment.GetEnvironmentVariable("DRADEREX_HOME");
                return string.IsNullOrEmpty(home) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".draderex") : home;
            }
        }

        public string GetCompletePath(string filename, FolderType type)
        {
            // The folder name is the enum member's name, e.g. FolderType.ApplicationData gives
            // Home/ApplicationData.
            var folder = Path.Combine(Home, type.ToString());
            // CreateDirectory does nothing when the folder exists, so each read, existence check
            // or delete also creates the folder if it is missing.
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, filename);
        }

        public async Task SaveTextAsync(string filename, FolderType type, string text, bool append)
        {
            var path = GetCompletePath(filename, type);
            if (append)
            {
                await File.AppendAllTextAsync(path, text);
            }
            else
            {
                await File.WriteAllTextAsync(path, text);
            }
        }

        public async Task<string> LoadTextAsync(string filename, FolderType type)
        {
            var path = GetCompletePath(filename, type);
            return File.Exists(path) ? await File.ReadAllTextAsync(path) : null;
        }

        public string LoadText(string filename, FolderType type)
        {
            var path = GetCompletePath(filename, type);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public bool FileExists(string filename, FolderType type)
        {
            return File.Exists(GetCompletePath(filename, type));
        }

        /// <summary>
        /// A missing file is not an error, because File.Delete simply returns; the folder always
        /// exists at this point.
        /// </summary>
        public void Deletefile(string filename, FolderType type)
        {
            File.Delete(GetCompletePath(filename, type));
        }

        public void WriteLog(string filename, string text)
        {
            // Each call appends one line to the named file in ApplicationData and creates the file
            // on first use.
            File.AppendAllText(GetCompletePath(filename, FolderType.ApplicationData), text + Environment.NewLine);
        }

        public string SaveImage(byte[] imgbytes, string filename, FolderType type)
        {
            var path = GetCompletePath(filename, type);
            File.WriteAllBytes(path, imgbytes);
            return path;
        }

        public byte[] LoadImage(string filename, FolderType type)
        {
            var path = GetCompletePath(filename, type);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public byte[] LoadImage2(string filename, string filePath)
        {
            // Unlike LoadImage, the folder here is the caller's path and is neither mapped under
            // Home nor created.
            var path = Path.Combine(filePath, filename);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}

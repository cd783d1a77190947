/*
 * Forwards each file operation to the platform-specific IFileManager that Xamarin.Forms
 * DependencyService resolves on every call, so no state is kept here and results and exceptions
 * are those of that implementation.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Draderex
{
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Passes the file name first and the text third, the reverse of this method's own
        /// parameter order, and completes when the platform write completes.
        /// </summary>
        public async Task SaveTextAsync(string txt, FolderType type, string flname,bool append)
        {
            await DependencyService.Get<IFileManager>().SaveTextAsync(flname,type, txt,append);
        }

        public async Task<string> LoadTextAsync(string flname, FolderType type)
        {
            return await DependencyService.Get<IFileManager>().LoadTextAsync(flname,type);
        }


        public string LoadText(string flname, FolderType type)
        {
            return DependencyService.Get<IFileManager>().LoadText(flname, type);
        }

        /// <summary>
        /// Same call as FileExists below; both names reach the platform FileExists.
        /// </summary>
        public bool FileExist(string flname, FolderType type)
        {
            return DependencyService.Get<IFileManager>().FileExists(flname, type);
        }


        public string GetCompletePath(string flname,FolderType type)
        {
            return  DependencyService.Get<IFileManager>().GetCompletePath(flname,type);
        }

        public bool FileExists(String filename, FolderType type)
        {
            return DependencyService.Get<IFileManager>().FileExists(filename, type);
        }
        public void WriteLog(String filename, String text)
        {
            DependencyService.Get<IFileManager>().WriteLog(filename, text);
        }
        public void Deletefile(String filename, FolderType type)
        {

            DependencyService.Get<IFileManager>().Deletefile(filename, type);
        }

        public string SaveImage(byte[] imgbytes, String filename, FolderType type)
        {

            return DependencyService.Get<IFileManager>().SaveImage(imgbytes, filename, type);
        }
        public byte[] LoadImage(String filename, FolderType type)
        {

            return DependencyService.Get<IFileManager>().LoadImage(filename, type);
        }

        /// <summary>
        /// Unlike LoadImage, the location is given as a path string rather than a FolderType.
        /// </summary>
        public byte[] LoadImage2(String filename, string filePath)
        {
 
            return DependencyService.Get<IFileManager>().LoadImage2(filename, filePath);
        }

    }
}

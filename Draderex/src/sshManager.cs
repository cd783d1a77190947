/*
 * Implements Issh by resolving the platform Issh implementation from DependencyService on every
 * call and forwarding the arguments unchanged. Connect, Login, command, upload and download calls
 * pass on their results and exceptions. Both Disconnect methods swallow any exception, so a close
 * never throws to the caller.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Draderex
{
    public class sshManager : Issh
    {
        public async Task<bool> Connect1(string ip)
        {
            return await DependencyService.Get<Issh>().Connect1(ip);
        }
        public async Task<bool> Connect(string ip)
        {
            return await DependencyService.Get<Issh>().Connect(ip);
        }

        /// <summary>
        /// Exceptions are discarded, so callers cannot tell whether the disconnect succeeded.
        /// </summary>
        public async Task Disconnect()
        {
            try { await DependencyService.Get<Issh>().Disconnect(); }
            catch { }
        }

        public async Task Disconnect1()
        {
            try { await DependencyService.Get<Issh>().Disconnect1(); }
            catch { }
        }


        public async Task<bool> Login1(string user, string pwd)
        {
           return await DependencyService.Get<Issh>().Login1(user,pwd);
        }
        public async Task<bool> Login(string user, string pwd)
        {
            return await DependencyService.Get<Issh>().Login(user,pwd);
        }
        public async Task<bool> SendCommand(string command, string ip)
        {
          return  await DependencyService.Get<Issh>().SendCommand(command,ip);
        }
        /// <summary>
        /// Unlike SendCommand, this returns a string from the platform call rather than a bool.
        /// </summary>
        public async Task<string> SendCommandAndReturnResponse(string command, string ip)
        {
            return  await DependencyService.Get<Issh>().SendCommandAndReturnResponse(command, ip);
        }
        public async Task<bool> UploadFile(FolderType folder, string RemotePath, string File_Path, string FileName)
        {
            return await DependencyService.Get<Issh>().UploadFile(folder, RemotePath,File_Path,FileName);
        }
        /// <summary>
        /// Awaits completion only; no result or success flag is returned.
        /// </summary>
        public async Task DownloadFile(string my_filename, string my_path_gateway, FolderType localFolder)
        {
             await DependencyService.Get<Issh>().DownloadFile(my_filename,my_path_gateway, localFolder);
        }
    }
}

/*
 * Holds two independent SSH sessions to the gateway, one for commands and one for file copy, and
 * each is set up in two steps. A Connect call records an address only if a TCP connection to the
 * SSH port succeeds, and a Login call then opens the session on that address. Every public method
 * does its work on the thread pool and returns a task. Command and copy methods go through
 * CommandClient or FileClient, which throw when their session is not open, so the task faults
 * instead of returning false.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Renci.SshNet;
using Xamarin.Forms;

[assembly: Dependency(typeof(Draderex.Droid.SshDroid))]
namespace Draderex.Droid
{
    /// <summary>
    /// SSH to the gateway with SSH.NET: Connect1/Login1 open the command session (commands run
    /// with RunCommand), Connect/Login the file session (ScpClient). Connect keeps the address
    /// after checking that the gateway answers on its SSH port (App.Settings.SshPortGw); Login
    /// opens the session with the user and password. Any host key is accepted.
    /// </summary>
    public class SshDroid : Issh
    {
        const int ConnectTimeoutMs = 5000;

        /// <summary>
        /// An empty string means no reachable address; Login1 and Login refuse to open a session
        /// while their address is empty.
        /// </summary>
        string strIpCommands = "";
        string strIpFiles = "";
        SshClient Client;
        ScpClient Scp;

        public Task<bool> Connect1(string ip)
        {
            return Task.Run(() =>
            {
                // An unreachable address clears any earlier one, so a later Login1 fails until
                // Connect1 succeeds again.
                strIpCommands = IsReachable(ip) ? ip : "";
                return strIpCommands != "";
            });
        }

        public Task<bool> Connect(string ip)
        {
            return Task.Run(() =>
            {
                strIpFiles = IsReachable(ip) ? ip : "";
                return strIpFiles != "";
            });
        }

        public Task<bool> Login1(string user, string pwd)
        {
            return Task.Run(() =>
            {
                // The previous command session is closed first, so a failed login leaves Client
                // null instead of keeping the old session.
                Close(Client);
                Client = null;
                if (strIpCommands == "")
                    return false;
                // A null password is passed as an empty string.
                SshClient client = new SshClient(strIpCommands, App.Settings.SshPortGw, user, pwd ?? "");
                if (!Open(client))
                    return false;
                Client = client;
                return true;
            });
        }

        public Task<bool> Login(string user, string pwd)
        {
            return Task.Run(() =>
            {
                Close(Scp);
                Scp = null;
                if (strIpFiles == "")
                    return false;
                ScpClient scp = new ScpClient(strIpFiles, App.Settings.SshPortGw, user, pwd ?? "");
                if (!Open(scp))
                    return false;
                Scp = scp;
                return true;
            });
        }

        public Task Disconnect1()
        {
            return Task.Run(() =>
            {
                Close(Client);
                Client = null;
            });
        }

        public Task Disconnect()
        {
            return Task.Run(() =>
            {
                Close(Scp);
                Scp = null;
            });
        }

        /// <summary>
        /// True once the command has run on the gateway, whatever its exit status.
        /// </summary>
        public Task<bool> SendCommand(string command, string ip)
        {
            return Task.Run(() =>
            {
                using (SshCommand cmd = CommandClient().RunCommand(command))
                {
                    return true;
                }
            });
        }

        /// <summary>
        /// What the command printed, its standard output followed by its error output.
        /// </summary>
        public Task<string> SendCommandAndReturnResponse(string command, string ip)
        {
            return Task.Run(() =>
            {
                using (SshCommand cmd = CommandClient().RunCommand(command))
                {
                    // Either part that is missing counts as empty; for example, output "ok\n" with
                    // no error text gives "ok\n".
                    return (cmd.Result ?? "") + (cmd.Error ?? "");
                }
            });
        }

        /// <summary>
        /// Copies the app's file FileName (in folder) to the gateway's file RemotePath.
        /// </summary>
        public Task<bool> UploadFile(FolderType folder, string RemotePath, string File_Path, string FileName)
        {
            return Task.Run(() =>
            {
                // The local file must already be saved under FileName in the folder layout that
                // FileManagerDroid uses.
                string local = new FileManagerDroid().GetCompletePath(FileName, folder);
                if (!File.Exists(local))
                    return false;
                // RemotePath is the full target file path on the gateway.
                FileClient().Upload(new FileInfo(local), RemotePath);
                return true;
            });
        }

        /// <summary>
        /// Copies the gateway's file my_path_gateway/my_filename into the app's localFolder.
        /// </summary>
        public Task DownloadFile(string my_filename, string my_path_gateway, FolderType localFolder)
        {
            return Task.Run(() =>
            {
                // Trailing slashes are trimmed so "/data/" and "/data" both give "/data/" plus the
                // name; the local copy keeps the same file name.
                string remote = my_path_gateway.TrimEnd('/') + "/" + my_filename;
                string local = new FileManagerDroid().GetCompletePath(my_filename, localFolder);
                FileClient().Download(remote, new FileInfo(local));
            });
        }

        SshClient CommandClient()
        {
            if (Client == null || !Client.IsConnected)
                throw new InvalidOperationException("No SSH session: Connect1 and Login1 first");
            return Client;
        }

        ScpClient FileClient()
        {
            if (Scp == null || !Scp.IsConnected)
                throw new InvalidOperationException("No SCP session: Connect and Login first");
            return Scp;
        }

        static bool IsReachable(string ip)
        {
            if (string.IsNullOrEmpty(ip))
                return false;
            try
            {
                using (TcpClient tcp = new TcpClient())
                {
                    // Wait returns false after five seconds. A faulted connect makes Wait throw,
                    // which the catch below treats as unreachable. The probe connection is closed
                    // on disposal, before any session opens.
                    return tcp.ConnectAsync(ip, App.Settings.SshPortGw).Wait(ConnectTimeoutMs) && tcp.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        static bool Open(BaseClient client)
        {
            try
            {
                client.ConnectionInfo.Timeout = TimeSpan.FromMilliseconds(ConnectTimeoutMs);
                client.HostKeyReceived += (s, e) => e.CanTrust = true;
                client.Connect();
                return client.IsConnected;
            }
            catch (Exception)
            {
                // On any connect or authentication failure the client is disposed here, so the
                // caller never holds a half-open client.
                client.Dispose();
                return false;
            }
        }

        static void Close(BaseClient client)
        {
            if (client == null)
                return;
            try
            {
                // Disconnect errors are swallowed so that Dispose below still runs.
                if (client.IsConnected)
                    client.Disconnect();
            }
            catch (Exception)
            {
            }
            client.Dispose();
        }
    }
}

// Stands in for the BLL mini gateway: its SSH server (password login, exec of the shell's commands and of scp).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Messages;
using SshServer = Microsoft.DevTunnels.Ssh.Tcp.SshServer;

namespace Gateway
{
    /// <summary>
    /// The gateway's sshd: one user with a password (root, and the password the app keeps in its
    /// settings), session channels with "exec" requests (pty and env requests are accepted and
    /// change nothing; shells and subsystems are refused). "scp ..." runs the scp protocol on the
    /// channel; every other command runs in GatewayShell. A command's output is sent as the
    /// gateway's terminal shows it: stderr together with stdout, and lines ending in CRLF (the app's
    /// filters of the "ip addr" answer compare lines ending in "\r"). The exit status is sent before
    /// the channel closes.
    /// </summary>
    public class GatewaySshServer
    {
        readonly GatewayOptions options;
        readonly GatewayFileSystem files;
        readonly GatewayShell shell;
        readonly ConcurrentDictionary<SshChannel, SshStream> streams = new ConcurrentDictionary<SshChannel, SshStream>();
        SshServer server;

        public GatewaySshServer(GatewayOptions options, GatewayFileSystem files, GatewayShell shell)
        {
            this.options = options;
            this.files = files;
            this.shell = shell;
        }

        /// <summary>
        /// Starts listening; the returned task runs while the server accepts sessions.
        /// </summary>
        public Task Start()
        {
            TraceSource trace = new TraceSource("Gateway.Ssh", SourceLevels.Off);
            server = new SshServer(SshSessionConfiguration.Default, trace);
            server.Credentials = new[] { SshAlgorithms.PublicKey.ECDsaSha2Nistp384.GenerateKeyPair() };
            server.SessionAuthenticating += OnAuthenticating;
            server.ChannelOpening += OnChannelOpening;
            server.ChannelRequest += OnChannelRequest;
            server.ExceptionRaised += (s, ex) => Log.Write("SSH", "error: " + ex.Message);
            return server.AcceptSessionsAsync(options.SshPort, IPAddress.Parse(options.Address));
        }

        public void Stop()
        {
            server?.Dispose();
        }

        void OnAuthenticating(object sender, SshAuthenticatingEventArgs e)
        {
            ClaimsPrincipal principal = null;
            if (e.AuthenticationType == SshAuthenticationType.ClientPassword)
            {
                if (e.Username == options.User && (e.Password ?? "") == options.Password)
                {
                    principal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, e.Username) }, "password"));
                }
                Log.Write("SSH", "login " + e.Username + (principal != null ? " accepted" : " refused"));
            }
            e.AuthenticationTask = Task.FromResult(principal);
        }

        void OnChannelOpening(object sender, SshChannelOpeningEventArgs e)
        {
            if (e.Request.ChannelType != SshChannel.SessionChannelType)
            {
                e.FailureReason = SshChannelOpenFailureReason.UnknownChannelType;
                return;
            }
            // The channel's data must be taken from the moment it is open: scp's client sends its
            // first byte right after the exec request.
            SshChannel channel = e.Channel;
            streams[channel] = new SshStream(channel);
            channel.Closed += (s, a) => streams.TryRemove(channel, out _);
        }

        void OnChannelRequest(object sender, SshRequestEventArgs<ChannelRequestMessage> e)
        {
            SshChannel channel = sender as SshChannel;
            if (channel == null || e.Principal == null)
            {
                e.IsAuthorized = false;
                return;
            }

            if (e.RequestType == ChannelRequestTypes.Command)
            {
                string command = e.Request.ConvertTo<CommandRequestMessage>().Command ?? "";
                if (!streams.TryGetValue(channel, out SshStream stream))
                {
                    e.IsAuthorized = false;
                    return;
                }
                e.IsAuthorized = true;
                e.ResponseContinuation = response =>
                {
                    _ = Task.Run(() => ExecuteAsync(channel, stream, command));
                    return Task.CompletedTask;
                };
            }
            else if (e.RequestType == ChannelRequestTypes.Terminal || e.RequestType == "env")
            {
                e.IsAuthorized = true;
            }
            else
            {
                Log.Write("SSH", "refused channel request " + e.RequestType);
                e.IsAuthorized = false;
            }
        }

        async Task ExecuteAsync(SshChannel channel, SshStream stream, string command)
        {
            Log.Write("SSH", "exec " + command);
            uint exitStatus;
            try
            {
                List<List<string>> pipeline = GatewayShell.Parse(command, out _);
                if (pipeline != null && pipeline.Count == 1 && pipeline[0].Count > 0 && pipeline[0][0] == "scp")
                {
                    exitStatus = (uint)await new ScpCommand(files, stream).RunAsync(pipeline[0].Skip(1).ToList());
                }
                else
                {
                    GatewayShell.Result result = shell.Run(command);
                    string text = result.Error + result.Output;
                    if (text != "")
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(text.Replace("\r\n", "\n").Replace("\n", "\r\n"));
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        await stream.FlushAsync();
                    }
                    exitStatus = (uint)result.ExitCode;
                    Log.Write("SSH", "exit " + result.ExitCode + ": " + text);
                }
            }
            catch (Exception ex)
            {
                Log.Write("SSH", "command failed: " + ex.Message);
                exitStatus = 1;
            }

            try
            {
                if (!channel.IsClosed)
                {
                    await channel.CloseAsync(exitStatus, CancellationToken.None);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

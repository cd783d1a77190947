// Stands in for the BLL mini gateway: its scp, the remote end of the app's file uploads ("scp -t") and downloads ("scp -f").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Gateway
{
    /// <summary>
    /// The scp protocol over an exec channel, as OpenSSH's scp runs it on the remote side.
    /// "scp -t [-d] [-p] [-r] TARGET" receives: it answers 0, then takes control lines
    /// ("C&lt;mode&gt; &lt;size&gt; &lt;name&gt;", "T...", "D...", "E"), each answered 0 or with
    /// "\x01scp: &lt;message&gt;\n"; a file's bytes follow its C line, closed by a 0 from the client.
    /// A C line with an empty name writes TARGET itself. "scp -f [-p] SOURCE" sends: it waits for
    /// the client's 0, sends "C0644 &lt;size&gt; &lt;name&gt;\n", the bytes and a 0, and waits for
    /// the client's 0.
    /// </summary>
    public class ScpCommand
    {
        static readonly Regex FileLine = new Regex(@"^C([0-7]{4}) (\d+) (.*)$");
        static readonly Regex DirLine = new Regex(@"^D([0-7]{4}) (\d+) (.*)$");

        readonly GatewayFileSystem files;
        readonly Stream channel;

        public ScpCommand(GatewayFileSystem files, Stream channel)
        {
            this.files = files;
            this.channel = channel;
        }

        /// <summary>
        /// Runs "scp" with the given words after the command name; returns the exit status.
        /// </summary>
        public async Task<int> RunAsync(List<string> args)
        {
            bool to = false, from = false, targetIsDirectory = false, recursive = false;
            string path = null;
            foreach (string a in args)
            {
                if (a.StartsWith("-") && path == null)
                {
                    foreach (char f in a.Substring(1))
                    {
                        switch (f)
                        {
                            case 't': to = true; break;
                            case 'f': from = true; break;
                            case 'd': targetIsDirectory = true; break;
                            case 'r': recursive = true; break;
                            // -p is accepted but changes nothing here, since neither direction
                            // keeps times or modes, while OpenSSH's scp with -p preserves both.
                            case 'p':
                            case 'v':
                            case 'q':
                                break;
                            default:
                                await SendErrorAsync("unknown option -" + f);
                                return 1;
                        }
                    }
                }
                else if (path == null)
                {
                    path = a;
                }
            }
            if (path == null || to == from)
            {
                await SendErrorAsync("usage: scp -t|-f PATH");
                return 1;
            }
            return to ? await SinkAsync(path, targetIsDirectory, recursive) : await SourceAsync(path);
        }

        async Task<int> SinkAsync(string target, bool mustBeDirectory, bool recursive)
        {
            string targetPath = GatewayFileSystem.Normalize(target);
            bool isDirectory = files.DirectoryExists(targetPath);
            if (mustBeDirectory && !isDirectory)
            {
                await SendErrorAsync(target + (files.FileExists(targetPath) ? ": Not a directory" : ": No such file or directory"));
                return 1;
            }
            await SendAckAsync();

            int errors = 0;
            Stack<string> directories = new Stack<string>();
            string current = targetPath;
            while (true)
            {
                string line = await ReadLineAsync();
                if (line == null)
                {
                    return errors == 0 ? 0 : 1;
                }
                if (line.Length == 0)
                {
                    continue;
                }
                char kind = line[0];
                if (kind == '\x01' || kind == '\x02')
                {
                    Log.Write("SCP", "client error: " + line.Substring(1));
                    if (kind == '\x02')
                    {
                        return 1;
                    }
                    errors++;
                    continue;
                }
                // A T line is acknowledged and its times are discarded, unlike OpenSSH's scp,
                // which sets the received file's access and modification times from it.
                if (kind == 'T')
                {
                    await SendAckAsync();
                    continue;
                }
                if (kind == 'E')
                {
                    if (directories.Count > 0)
                    {
                        current = directories.Pop();
                    }
                    await SendAckAsync();
                    continue;
                }
                if (kind == 'D')
                {
                    Match d = DirLine.Match(line);
                    if (!recursive || !d.Success || !IsPlainName(d.Groups[3].Value))
                    {
                        await SendErrorAsync("error: unexpected directory " + line);
                        errors++;
                        continue;
                    }
                    // The mode of the D line is not applied to the created directory either,
                    // unlike OpenSSH's scp.
                    string dir = files.DirectoryExists(current) ? current + "/" + d.Groups[3].Value : current;
                    lock (GatewayFileSystem.Sync)
                    {
                        Directory.CreateDirectory(files.ToLocal(dir));
                    }
                    directories.Push(current);
                    current = GatewayFileSystem.Normalize(dir);
                    await SendAckAsync();
                    continue;
                }
                if (kind != 'C')
                {
                    await SendErrorAsync("error: unexpected control line " + line);
                    return 1;
                }

                Match m = FileLine.Match(line);
                if (!m.Success)
                {
                    await SendErrorAsync("error: unexpected control line " + line);
                    // The mode in group 1 is never applied: the file is written with whatever
                    // permissions a new file gets, whereas OpenSSH's scp creates the file with
                    // that mode.
                    return 1;
                }
                long size = long.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                string name = m.Groups[3].Value;
                string destination;
                if (files.DirectoryExists(current))
                {
                    if (!IsPlainName(name))
                    {
                        await SendErrorAsync("error: unexpected filename: " + name);
                        errors++;
                        continue;
                    }
                    destination = GatewayFileSystem.Normalize(current + "/" + name);
                }
                else
                {
                    destination = current;
                }

                string local = files.ToLocal(destination);
                if (!Directory.Exists(Path.GetDirectoryName(local)))
                {
                    await SendErrorAsync(destination + ": No such file or directory");
                    errors++;
                    continue;
                }
                await SendAckAsync();

                // The whole file is held in memory before anything is written, where OpenSSH's scp
                // writes it to disk as it arrives, so a client that drops mid-file leaves no file
                // here.
                byte[] content = await ReadExactlyAsync(size);
                if (content == null)
                {
                    return 1;
                }
                int confirmation = await ReadByteAsync();
                lock (GatewayFileSystem.Sync)
                {
                    File.WriteAllBytes(local, content);
                }
                Log.Write("SCP", "received " + destination + " (" + size + " bytes)");
                if (confirmation != 0)
                {
                    errors++;
                    continue;
                }
                await SendAckAsync();
            }
        }

        async Task<int> SourceAsync(string source)
        {
            if (await ReadByteAsync() != 0)
            {
                return 1;
            }
            string sourcePath = GatewayFileSystem.Normalize(source);
            // The recursive flag is not consulted when sending: a directory always gets "not a
            // regular file", where OpenSSH's scp with -r sends it with D and E lines.
            if (files.DirectoryExists(sourcePath))
            {
                await SendErrorAsync(source + ": not a regular file");
                return 1;
            }
            byte[] content;
            lock (GatewayFileSystem.Sync)
            {
                string local = files.ToLocal(sourcePath);
                content = File.Exists(local) ? File.ReadAllBytes(local) : null;
            }
            if (content == null)
            {
                await SendErrorAsync(source + ": No such file or directory");
                return 1;
            }

            string name = sourcePath.Substring(sourcePath.LastIndexOf('/') + 1);
            // The mode is always 0644 and no T line comes first, whereas OpenSSH's scp sends the
            // file's own mode and, with -p, its times.
            await WriteAsync(Encoding.UTF8.GetBytes("C0644 " + content.Length + " " + name + "\n"));
            if (!await ReadResponseAsync())
            {
                return 1;
            }
            await WriteAsync(content);
            await SendAckAsync();
            bool ok = await ReadResponseAsync();
            Log.Write("SCP", "sent " + sourcePath + " (" + content.Length + " bytes)");
            return ok ? 0 : 1;
        }

        static bool IsPlainName(string name)
        {
            return name != "" && name != "." && name != ".." && !name.Contains('/');
        }

        async Task<bool> ReadResponseAsync()
        {
            int b = await ReadByteAsync();
            if (b == 0)
            {
                return true;
            }
            if (b == 1 || b == 2)
            {
                string message = await ReadLineAsync();
                Log.Write("SCP", "client error: " + message);
            }
            return false;
        }

        Task SendAckAsync()
        {
            return WriteAsync(new byte[] { 0 });
        }

        async Task SendErrorAsync(string message)
        {
            Log.Write("SCP", message);
            await WriteAsync(Encoding.UTF8.GetBytes("\x01scp: " + message + "\n"));
        }

        async Task WriteAsync(byte[] bytes)
        {
            if (bytes.Length == 0)
            {
                // An empty write would end the channel's data (it is how SshStream sends EOF).
                return;
            }
            await channel.WriteAsync(bytes, 0, bytes.Length);
            await channel.FlushAsync();
        }

        readonly byte[] one = new byte[1];

        async Task<int> ReadByteAsync()
        {
            int n = await channel.ReadAsync(one, 0, 1);
            return n == 0 ? -1 : one[0];
        }

        /// <summary>
        /// A line up to LF, without it; null at the end of the stream.
        /// </summary>
        async Task<string> ReadLineAsync()
        {
            List<byte> bytes = new List<byte>();
            while (true)
            {
                int b = await ReadByteAsync();
                if (b < 0)
                {
                    return bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
                }
                if (b == '\n')
                {
                    return Encoding.UTF8.GetString(bytes.ToArray());
                }
                bytes.Add((byte)b);
            }
        }

        async Task<byte[]> ReadExactlyAsync(long size)
        {
            byte[] buffer = new byte[size];
            int read = 0;
            while (read < size)
            {
                int n = await channel.ReadAsync(buffer, read, (int)(size - read));
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }
}

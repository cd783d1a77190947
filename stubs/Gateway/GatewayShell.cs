// Stands in for the BLL mini gateway: its shell, running the commands the app sends over SSH (rm, find, cat, ip addr | sed, killall, service scripts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Gateway
{
    /// <summary>
    /// A small POSIX-like shell over the gateway's sandbox: words with single and double quotes,
    /// backslashes, $NAME and ${NAME} (no variable is set, so each expands to nothing), and
    /// pipelines with "|". The commands are those the app sends and the busybox behaviour they
    /// rely on: rm, find, cat, "ip -4 addr show", sed "s/RE/REPL/p", killall, the init scripts
    /// (/etc/init.d/zerotier restart) and /bin/PROC_CHECK_LOG. Error messages are busybox's.
    /// </summary>
    public class GatewayShell
    {
        /// <summary>
        /// The gateway's processes that the app stops and restarts (killall, PROC_CHECK_LOG).
        /// </summary>
        static readonly HashSet<string> Processes = new HashSet<string> { "mh", "axpirsensors", "zerotier-one" };

        readonly GatewayFileSystem files;
        readonly ZeroTierConfig zeroTier;
        readonly ZeroTierCentral central;
        readonly GatewayOptions options;

        public GatewayShell(GatewayFileSystem files, ZeroTierConfig zeroTier, ZeroTierCentral central, GatewayOptions options)
        {
            this.files = files;
            this.zeroTier = zeroTier;
            this.central = central;
            this.options = options;
        }

        public class Result
        {
            public string Output = "";
            public string Error = "";
            public int ExitCode;
        }

        /// <summary>
        /// Runs a command line. Output holds what the pipeline's last command printed, Error what
        /// any command of it printed on stderr.
        /// </summary>
        public Result Run(string commandLine)
        {
            List<List<string>> pipeline = Parse(commandLine, out string syntaxError);
            if (pipeline == null)
            {
                return new Result { Error = "sh: syntax error: " + syntaxError + "\n", ExitCode = 2 };
            }

            Result last = new Result();
            StringBuilder errors = new StringBuilder();
            string input = "";
            foreach (List<string> words in pipeline)
            {
                // Stages run one after another, each taking the whole output of the stage before
                // as its input, whereas sh runs the stages of a pipeline at the same time.
                last = words.Count == 0 ? new Result() : Execute(words, input);
                errors.Append(last.Error);
                input = last.Output;
            }
            last.Error = errors.ToString();
            return last;
        }

        /// <summary>
        /// Splits a command line into the words of each pipeline stage. Null for an unterminated
        /// quote or an empty stage.
        /// </summary>
        public static List<List<string>> Parse(string line, out string error)
        {
            error = null;
            List<List<string>> stages = new List<List<string>>();
            List<string> words = new List<string>();
            StringBuilder word = null;
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (c == '\'')
                {
                    int end = line.IndexOf('\'', i + 1);
                    if (end < 0)
                    {
                        error = "unterminated quoted string";
                        return null;
                    }
                    word = word ?? new StringBuilder();
                    word.Append(line, i + 1, end - i - 1);
                    i = end + 1;
                }
                else if (c == '"')
                {
                    word = word ?? new StringBuilder();
                    i++;
                    bool closed = false;
                    while (i < line.Length)
                    {
                        char d = line[i];
                        if (d == '"')
                        {
                            closed = true;
                            i++;
                            break;
                        }
                        if (d == '\\' && i + 1 < line.Length && "\"\\$`\n".IndexOf(line[i + 1]) >= 0)
                        {
                            word.Append(line[i + 1]);
                            i += 2;
                        }
                        else if (d == '$' && TryVariable(line, ref i))
                        {
                            // variables are unset: nothing to append
                        }
                        else
                        {
                            word.Append(d);
                            i++;
                        }
                    }
                    if (!closed)
                    {
                        error = "unterminated quoted string";
                        return null;
                    }
                }
                else if (c == '\\')
                {
                    word = word ?? new StringBuilder();
                    if (i + 1 < line.Length)
                    {
                        word.Append(line[i + 1]);
                    }
                    i += 2;
                }
                else if (c == '$' && TryVariable(line, ref i))
                {
                    // an unquoted empty expansion makes no word of its own
                }
                else if (c == '|')
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                        word = null;
                    }
                    if (words.Count == 0)
                    {
                        error = "unexpected \"|\"";
                        return null;
                    }
                    stages.Add(words);
                    words = new List<string>();
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                        word = null;
                    }
                    i++;
                }
                else
                {
                    // Every character other than quotes, backslash, $, | and white space joins the
                    // current word, so ;, &, >, < and # are plain text here, where sh would treat
                    // them as separators, redirections or the start of a comment.
                    word = word ?? new StringBuilder();
                    word.Append(c);
                    i++;
                }
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            if (words.Count == 0 && stages.Count > 0)
            {
                error = "unexpected end of file";
                return null;
            }
            stages.Add(words);
            return stages;
        }

        /// <summary>
        /// Skips $NAME or ${NAME} at position i; false when the '$' starts no variable.
        /// </summary>
        static bool TryVariable(string line, ref int i)
        {
            if (i + 1 >= line.Length)
            {
                return false;
            }
            if (line[i + 1] == '{')
            {
                int end = line.IndexOf('}', i + 2);
                if (end < 0)
                {
                    return false;
                }
                i = end + 1;
                return true;
            }
            // Digits count as name characters, so "$1x" is skipped as one name, where sh expands
            // $1 and keeps "x". Special parameters such as $? and $$ start no name here and stay
            // literal text, where sh expands them.
            int j = i + 1;
            while (j < line.Length && (char.IsLetterOrDigit(line[j]) || line[j] == '_'))
            {
                j++;
            }
            if (j == i + 1)
            {
                return false;
            }
            i = j;
            return true;
        }

        Result Execute(List<string> words, string input)
        {
            string name = words[0];
            List<string> args = words.Skip(1).ToList();
            switch (name)
            {
                case "rm":
                    return Rm(args);
                case "find":
                    return Find(args);
                case "cat":
                    return Cat(args, input);
                case "ip":
                    return Ip(args);
                case "sed":
                    return Sed(args, input);
                case "killall":
                    return Killall(args);
                case "/bin/PROC_CHECK_LOG":
                case "PROC_CHECK_LOG":
                    return ProcCheckLog();
            }
            if (name.StartsWith("/etc/init.d/"))
            {
                return InitScript(name.Substring("/etc/init.d/".Length), args);
            }
            return new Result { Error = "sh: " + name + ": not found\n", ExitCode = 127 };
        }

        Result Rm(List<string> args)
        {
            bool force = false, recursive = false;
            List<string> paths = new List<string>();
            foreach (string a in args)
            {
                if (a.StartsWith("-") && a.Length > 1 && paths.Count == 0)
                {
                    force |= a.Contains('f');
                    recursive |= a.Contains('r') || a.Contains('R');
                }
                else
                {
                    paths.Add(a);
                }
            }
            Result r = new Result();
            if (paths.Count == 0)
            {
                r.Error = "BusyBox v1.30.1 () multi-call binary.\n\nUsage: rm [-irf] FILE...\n";
                r.ExitCode = 1;
                return r;
            }
            lock (GatewayFileSystem.Sync)
            {
                foreach (string path in paths)
                {
                    string local = files.ToLocal(path);
                    if (File.Exists(local))
                    {
                        File.Delete(local);
                        Log.Write("SSH", "removed " + GatewayFileSystem.Normalize(path));
                    }
                    else if (Directory.Exists(local))
                    {
                        if (recursive)
                        {
                            Directory.Delete(local, true);
                            Log.Write("SSH", "removed " + GatewayFileSystem.Normalize(path));
                        }
                        else
                        {
                            r.Error += "rm: '" + path + "' is a directory\n";
                            r.ExitCode = 1;
                        }
                    }
                    else if (!force)
                    {
                        r.Error += "rm: can't remove '" + path + "': No such file or directory\n";
                        r.ExitCode = 1;
                    }
                }
            }
            return r;
        }

        Result Find(List<string> args)
        {
            Result r = new Result();
            List<string> paths = new List<string>();
            foreach (string a in args)
            {
                // Only start paths are accepted, and any expression such as -name or -type ends
                // with an error, whereas busybox find supports them.
                if (a.StartsWith("-") || a == "!" || a == "(")
                {
                    r.Error = "find: unrecognized: " + a + "\n";
                    r.ExitCode = 1;
                    return r;
                }
                paths.Add(a);
            }
            if (paths.Count == 0)
            {
                paths.Add(".");
            }
            StringBuilder output = new StringBuilder();
            lock (GatewayFileSystem.Sync)
            {
                foreach (string path in paths)
                {
                    string local = files.ToLocal(path);
                    if (File.Exists(local))
                    {
                        output.Append(path).Append('\n');
                    }
                    else if (Directory.Exists(local))
                    {
                        output.Append(path).Append('\n');
                        string prefix = path.EndsWith("/") ? path : path + "/";
                        // Entries are sorted in ordinal order of their local paths, so the listing
                        // is the same on every run, while find itself prints them in directory
                        // order without sorting.
                        foreach (string entry in Directory.EnumerateFileSystemEntries(local, "*", SearchOption.AllDirectories).OrderBy(e => e, StringComparer.Ordinal))
                        {
                            output.Append(prefix).Append(Path.GetRelativePath(local, entry).Replace(Path.DirectorySeparatorChar, '/')).Append('\n');
                        }
                    }
                    else
                    {
                        r.Error += "find: " + path + ": No such file or directory\n";
                        r.ExitCode = 1;
                    }
                }
            }
            r.Output = output.ToString();
            return r;
        }

        Result Cat(List<string> args, string input)
        {
            Result r = new Result();
            if (args.Count == 0)
            {
                r.Output = input;
                return r;
            }
            StringBuilder output = new StringBuilder();
            // An argument of "-" is read as a file of that name, not as standard input as cat
            // reads it.
            foreach (string path in args)
            {
                if (files.DirectoryExists(path))
                {
                    r.Error += "cat: read error: Is a directory\n";
                    r.ExitCode = 1;
                    continue;
                }
                string text = files.ReadText(path);
                if (text == null)
                {
                    r.Error += "cat: can't open '" + path + "': No such file or directory\n";
                    r.ExitCode = 1;
                    continue;
                }
                output.Append(text);
            }
            r.Output = output.ToString();
            return r;
        }

        /// <summary>
        /// "ip [-4] addr [show [dev] [IFNAME]]": the gateway's IPv4 addresses. lo; br-lan, the
        /// gateway's own access point (192.168.3.200, the address the app knows as the unset one);
        /// wlan0, its address on the user's Wi-Fi (the address it serves on); and a zt interface for
        /// each ZeroTier network on which it is an authorised member.
        /// </summary>
        Result Ip(List<string> args)
        {
            Result r = new Result();
            List<string> rest = args.Where(a => a != "-4").ToList();
            if (rest.Count == 0 || !new[] { "a", "addr", "address" }.Contains(rest[0]))
            {
                r.Error = "ip: only \"ip -4 addr show\" is available on this gateway\n";
                r.ExitCode = 1;
                return r;
            }
            rest.RemoveAt(0);
            if (rest.Count > 0 && (rest[0] == "show" || rest[0] == "list" || rest[0] == "ls"))
            {
                rest.RemoveAt(0);
            }
            if (rest.Count > 0 && rest[0] == "dev")
            {
                rest.RemoveAt(0);
            }
            string device = rest.Count > 0 ? rest[0] : null;

            // The list is fixed, apart from wlan0's address and the zt entries. Flags, MTU and the
            // /24 prefix are set values, not read from any system.
            List<(string Name, string Flags, int Mtu, string Address, int Prefix, string Scope)> interfaces = new List<(string, string, int, string, int, string)>
            {
                ("lo", "<LOOPBACK,UP,LOWER_UP>", 65536, "127.0.0.1", 8, "host"),
                ("br-lan", "<BROADCAST,MULTICAST,UP,LOWER_UP>", 1500, "192.168.3.200", 24, "global"),
                ("wlan0", "<BROADCAST,MULTICAST,UP,LOWER_UP>", 1500, options.Address, 24, "global"),
            };
            foreach (KeyValuePair<string, string> zt in zeroTier.Interfaces(central))
            {
                interfaces.Add((zt.Key, "<BROADCAST,MULTICAST,UP,LOWER_UP>", 2800, zt.Value, 24, "global"));
            }

            StringBuilder output = new StringBuilder();
            int index = 0;
            bool found = false;
            foreach (var itf in interfaces)
            {
                index++;
                if (device != null && itf.Name != device)
                {
                    continue;
                }
                found = true;
                output.Append(index).Append(": ").Append(itf.Name).Append(": ").Append(itf.Flags)
                      .Append(" mtu ").Append(itf.Mtu).Append(" qdisc noqueue state UP qlen 1000\n");
                output.Append("    inet ").Append(itf.Address).Append('/').Append(itf.Prefix)
                      .Append(" scope ").Append(itf.Scope).Append(' ').Append(itf.Name).Append('\n');
                output.Append("       valid_lft forever preferred_lft forever\n");
            }
            if (!found && device != null)
            {
                r.Error = "Device \"" + device + "\" does not exist.\n";
                r.ExitCode = 1;
            }
            r.Output = output.ToString();
            return r;
        }

        /// <summary>
        /// sed with one substitution script: [-n] [-E|-r] [-e] 's/RE/REPL/[gp]'.
        /// </summary>
        Result Sed(List<string> args, string input)
        {
            Result r = new Result();
            bool quiet = false, extended = false;
            string script = null;
            List<string> inputs = new List<string>();
            for (int i = 0; i < args.Count; i++)
            {
                string a = args[i];
                if (a.StartsWith("-") && a.Length > 1 && script == null)
                {
                    foreach (char f in a.Substring(1))
                    {
                        if (f == 'n') quiet = true;
                        else if (f == 'E' || f == 'r') extended = true;
                        else if (f == 'e') { }
                        else
                        {
                            r.Error = "sed: unknown option -- " + f + "\n";
                            r.ExitCode = 1;
                            return r;
                        }
                    }
                    if (a.Contains('e') && i + 1 < args.Count)
                    {
                        script = args[++i];
                    }
                }
                else if (script == null)
                {
                    script = a;
                }
                else
                {
                    inputs.Add(a);
                }
            }

            // Only one s command is understood, and any other sed command fails here. A second -e
            // and its script are taken as input file names, while sed would run both scripts.
            if (script == null || !TryParseSubstitution(script, extended, out Regex regex, out string replacement, out bool global, out bool print))
            {
                r.Error = "sed: unsupported command " + (script ?? "") + "\n";
                r.ExitCode = 1;
                return r;
            }

            string text = input;
            if (inputs.Count > 0)
            {
                Result cat = Cat(inputs, input);
                text = cat.Output;
                r.Error = cat.Error;
            }

            StringBuilder output = new StringBuilder();
            string[] lines = text.Split('\n');
            int count = text.EndsWith("\n") ? lines.Length - 1 : lines.Length;
            for (int i = 0; i < count; i++)
            {
                string line = lines[i];
                bool substituted = regex.IsMatch(line);
                if (substituted)
                {
                    line = global ? regex.Replace(line, replacement) : regex.Replace(line, replacement, 1);
                }
                if (!quiet)
                {
                    output.Append(line).Append('\n');
                }
                if (substituted && print)
                {
                    output.Append(line).Append('\n');
                }
            }
            r.Output = output.ToString();
            return r;
        }

        static bool TryParseSubstitution(string script, bool extended, out Regex regex, out string replacement, out bool global, out bool print)
        {
            regex = null;
            replacement = null;
            global = print = false;
            if (script.Length < 4 || script[0] != 's')
            {
                return false;
            }
            char delimiter = script[1];
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            int i = 2;
            for (; i < script.Length && parts.Count < 2; i++)
            {
                char c = script[i];
                if (c == '\\' && i + 1 < script.Length)
                {
                    if (script[i + 1] == delimiter)
                    {
                        part.Append(delimiter);
                    }
                    else
                    {
                        part.Append(c).Append(script[i + 1]);
                    }
                    i++;
                }
                else if (c == delimiter)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else
                {
                    part.Append(c);
                }
            }
            if (parts.Count < 2)
            {
                return false;
            }
            foreach (char f in script.Substring(i))
            {
                if (f == 'g') global = true;
                else if (f == 'p') print = true;
                else return false;
            }

            string pattern = extended ? parts[0] : BasicToExtended(parts[0]);
            // The pattern runs as a .NET regular expression. Alternation therefore takes the first
            // alternative that matches rather than the longest match POSIX sed takes, and bracket
            // classes such as [[:digit:]] are not read as POSIX classes.
            regex = new Regex(pattern, RegexOptions.CultureInvariant);

            StringBuilder repl = new StringBuilder();
            string source = parts[1];
            for (int j = 0; j < source.Length; j++)
            {
                char c = source[j];
                if (c == '\\' && j + 1 < source.Length)
                {
                    char n = source[++j];
                    if (char.IsDigit(n)) repl.Append("${").Append(n).Append('}');
                    else if (n == 'n') repl.Append('\n');
                    else if (n == '$') repl.Append("$$");
                    else repl.Append(n);
                }
                else if (c == '&') repl.Append("$0");
                else if (c == '$') repl.Append("$$");
                else repl.Append(c);
            }
            replacement = repl.ToString();
            return true;
        }

        /// <summary>
        /// A POSIX basic regular expression in .NET syntax: \( \) \{ \} \+ \? are the operators,
        /// the bare characters are literals.
        /// </summary>
        static string BasicToExtended(string basic)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < basic.Length; i++)
            {
                char c = basic[i];
                if (c == '\\' && i + 1 < basic.Length && "(){}+?|".IndexOf(basic[i + 1]) >= 0)
                {
                    sb.Append(basic[++i]);
                }
                else if ("(){}+?|".IndexOf(c) >= 0)
                {
                    sb.Append('\\').Append(c);
                }
                else if (c == '\\' && i + 1 < basic.Length)
                {
                    sb.Append(c).Append(basic[++i]);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        Result Killall(List<string> args)
        {
            Result r = new Result();
            List<string> names = args.Where(a => !a.StartsWith("-")).ToList();
            // No process is signalled, and only the static name set changes. A name removed here
            // stays missing for every shell of the run until PROC_CHECK_LOG or the zerotier init
            // script adds it back.
            lock (Processes)
            {
                foreach (string name in names)
                {
                    if (Processes.Remove(name))
                    {
                        Log.Write("SSH", "process " + name + " stopped");
                    }
                    else
                    {
                        r.Error += "killall: " + name + ": no process killed\n";
                        r.ExitCode = 1;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// The gateway's watchdog script: it starts again the processes of the gateway that are not
        /// running (the mesh handler "mh" and the PIR sensor reader), which then read the files the
        /// app uploaded.
        /// </summary>
        Result ProcCheckLog()
        {
            lock (Processes)
            {
                foreach (string name in new[] { "mh", "axpirsensors" })
                {
                    if (Processes.Add(name))
                    {
                        Log.Write("SSH", "process " + name + " started");
                    }
                }
            }
            return new Result();
        }

        Result InitScript(string service, List<string> args)
        {
            string action = args.Count > 0 ? args[0] : "";
            if (service != "zerotier")
            {
                return new Result { Error = "sh: /etc/init.d/" + service + ": not found\n", ExitCode = 127 };
            }
            Result r = new Result();
            switch (action)
            {
                case "start":
                case "restart":
                case "reload":
                    r.Output = zeroTier.Restart();
                    lock (Processes)
                    {
                        Processes.Add("zerotier-one");
                    }
                    Log.Write("SSH", "zerotier " + action);
                    break;
                case "stop":
                    lock (Processes)
                    {
                        Processes.Remove("zerotier-one");
                    }
                    break;
                // enable and disable change nothing, and enabled always succeeds. An OpenWrt init
                // script instead manages its autostart link and reports through its exit status
                // whether it is enabled.
                case "enable":
                case "disable":
                case "enabled":
                    break;
                default:
                    r.Error = "Syntax: /etc/init.d/zerotier [command]\n\nAvailable commands:\n\tstart\tStart the service\n\tstop\tStop the service\n\trestart\tRestart the service\n\treload\tReload configuration files (or restart if service does not implement reload)\n\tenable\tEnable service autostart\n\tdisable\tDisable service autostart\n";
                    r.ExitCode = 1;
                    break;
            }
            return r;
        }
    }
}

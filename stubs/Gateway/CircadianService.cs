// Stands in for the BLL mini gateway: its circadian service, which keeps the cycles the app sends in files and answers its MQTT commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Gateway
{
    /// <summary>
    /// The circadian cycles on the gateway, one file a template and day:
    /// /circadian/&lt;IDTemplate&gt;/&lt;MM-DD&gt;.txt holds the "!#circadia|..." command that set it;
    /// /circadian/state.txt holds "1" (running) or "0" (stopped).
    /// Commands (the trailing "\n\r" the app appends is ignored) and answers:
    /// - "!#circadia|&lt;tmpl&gt;|&lt;MM-DD&gt;|&lt;IDCircadian&gt;|&lt;min&gt;-&lt;max&gt;|&lt;slots&gt;": stores that day; no answer.
    /// - "!#removeci|&lt;tmpl&gt;|&lt;MM-DD&gt;.txt|...|": removes those days of the template; answers "OK".
    /// - "!#getcirca#!": answers every template, "&amp;"-separated, each
    ///   "!#circadia|&lt;tmpl&gt;|&lt;IDCircadian&gt;|&lt;min&gt;-&lt;max&gt;|&lt;slots&gt;|&lt;MM-DD&gt;|&lt;MM-DD&gt;..."
    ///   (fields 1-4 and days from 5 on, as CircadianConfigurationListPage.SetCurrentGwCircadian reads
    ///   them; the id, range and slots of the day file written last); "!#circadia" alone when there
    ///   is none.
    /// - "!#getstate": answers "1" when the service runs, "0" when it is stopped.
    /// - "!#setstop0" runs it, "!#setstop1" stops it; no answer.
    /// - "!#resetcou": restarts the day counter, so the service takes the new files; no answer.
    /// The commands that have no answer are those the app does not wait for: it raises its own empty
    /// answer and sends the next command at once, so an answer would move its queue twice.
    /// </summary>
    public class CircadianService
    {
        const string Folder = "/circadian";
        const string StateFile = "/circadian/state.txt";
        static readonly Regex Name = new Regex("^[A-Za-z0-9_-]+$");
        static readonly Regex Day = new Regex("^[0-9]{2}-[0-9]{2}$");

        readonly GatewayFileSystem files;

        public CircadianService(GatewayFileSystem files)
        {
            this.files = files;
        }

        /// <summary>
        /// Runs one command; returns the answer to publish, or null.
        /// </summary>
        public string Handle(string command)
        {
            if (command.StartsWith("!#getcirca"))
            {
                return GetCycles();
            }
            if (command.StartsWith("!#getstate"))
            {
                return files.ReadText(StateFile)?.Trim() == "0" ? "0" : "1";
            }
            if (command.StartsWith("!#setstop0") || command.StartsWith("!#setstop1"))
            {
                files.WriteText(StateFile, command.StartsWith("!#setstop0") ? "1" : "0");
                Log.Write("CIRCADIAN", command.StartsWith("!#setstop0") ? "running" : "stopped");
                return null;
            }
            if (command.StartsWith("!#removeci|"))
            {
                Remove(command);
                return "OK";
            }
            if (command.StartsWith("!#circadia|"))
            {
                Store(command);
                return null;
            }
            if (command.StartsWith("!#resetcou"))
            {
                Log.Write("CIRCADIAN", "day counter reset");
                return null;
            }
            Log.Write("CIRCADIAN", "unknown command " + command);
            return null;
        }

        void Store(string command)
        {
            string[] fields = command.Split('|');
            if (fields.Length < 6 || !Name.IsMatch(fields[1]) || !Day.IsMatch(fields[2]))
            {
                Log.Write("CIRCADIAN", "malformed cycle " + command);
                return;
            }
            files.WriteText(Folder + "/" + fields[1] + "/" + fields[2] + ".txt", command);
            Log.Write("CIRCADIAN", "template " + fields[1] + " day " + fields[2] + " stored");
        }

        void Remove(string command)
        {
            string[] fields = command.Split('|');
            if (fields.Length < 2 || !Name.IsMatch(fields[1]))
            {
                Log.Write("CIRCADIAN", "malformed remove " + command);
                return;
            }
            lock (GatewayFileSystem.Sync)
            {
                string template = files.ToLocal(Folder + "/" + fields[1]);
                foreach (string file in fields.Skip(2))
                {
                    if (file.EndsWith(".txt") && Day.IsMatch(file.Substring(0, file.Length - 4)))
                    {
                        string local = Path.Combine(template, file);
                        if (File.Exists(local))
                        {
                            File.Delete(local);
                            Log.Write("CIRCADIAN", "template " + fields[1] + " day " + file + " removed");
                        }
                    }
                }
                if (Directory.Exists(template) && !Directory.EnumerateFileSystemEntries(template).Any())
                {
                    Directory.Delete(template);
                }
            }
        }

        string GetCycles()
        {
            List<string> entries = new List<string>();
            lock (GatewayFileSystem.Sync)
            {
                string folder = files.ToLocal(Folder);
                if (Directory.Exists(folder))
                {
                    foreach (string template in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
                    {
                        List<string> dayFiles = Directory.GetFiles(template, "*.txt")
                            .Where(f => Day.IsMatch(Path.GetFileNameWithoutExtension(f)))
                            .OrderBy(f => f, StringComparer.Ordinal)
                            .ToList();
                        if (dayFiles.Count == 0)
                        {
                            continue;
                        }
                        string latest = dayFiles.OrderBy(f => File.GetLastWriteTimeUtc(f)).ThenBy(f => f, StringComparer.Ordinal).Last();
                        string[] fields = File.ReadAllText(latest).Split('|');
                        if (fields.Length < 6)
                        {
                            continue;
                        }
                        StringBuilder entry = new StringBuilder("!#circadia|");
                        entry.Append(Path.GetFileName(template)).Append('|')
                             .Append(fields[3]).Append('|')
                             .Append(fields[4]).Append('|')
                             .Append(string.Join("|", fields.Skip(5)));
                        foreach (string day in dayFiles)
                        {
                            entry.Append('|').Append(Path.GetFileNameWithoutExtension(day));
                        }
                        entries.Add(entry.ToString());
                    }
                }
            }
            return entries.Count == 0 ? "!#circadia" : string.Join("&", entries);
        }
    }
}

// Stands in for the cloud web service's mail: each mail it would send is written as a text file into the outbox folder of its data folder.
using System;
using System.IO;
using System.Text;

namespace CloudService
{
    /// <summary>
    /// A mail is one file, outbox/yyyyMMdd-HHmmss-fff-KIND-ADDRESS.txt, holding the header lines
    /// To, Subject, Kind, Language, then an empty line and the body.
    /// </summary>
    public class Outbox
    {
        readonly string folder;
        int counter;

        public Outbox(string dataFolder)
        {
            folder = Path.Combine(dataFolder, "outbox");
            Directory.CreateDirectory(folder);
        }

        public string Folder => folder;

        public string Send(string kind, string to, string subject, string language, string body)
        {
            string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + (++counter).ToString("D3");
            string name = stamp + "-" + kind + "-" + Safe(to) + ".txt";
            StringBuilder text = new StringBuilder();
            text.Append("To: ").Append(to).Append('\n');
            text.Append("Subject: ").Append(subject).Append('\n');
            text.Append("Kind: ").Append(kind).Append('\n');
            text.Append("Language: ").Append(language ?? "").Append('\n');
            text.Append('\n').Append(body).Append('\n');
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text.ToString());
            return path;
        }

        static string Safe(string name)
        {
            char[] chars = (name ?? "").ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '@' && chars[i] != '.' && chars[i] != '-' && chars[i] != '_')
                    chars[i] = '_';
            }
            return new string(chars);
        }
    }
}

// Stands in for the cloud web service: the compressed fields' format, the same as the app's ICustomCompression (UTF-8 text, GZip, Base64).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CloudService
{
    public static class Compression
    {
        public static string Zip(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text ?? "");
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(buffer, 0, buffer.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Unzip(string compressed)
        {
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(compressed ?? "")))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }
}

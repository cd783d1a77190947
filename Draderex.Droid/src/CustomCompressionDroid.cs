/*
 * Turns text or raw bytes into a Base64 string of their GZip-compressed form and back again.
 * CompressString and DecompressString add the UTF-8 step around the byte-level methods, so a
 * string survives a round trip through both.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xamarin.Forms;

[assembly: Dependency(typeof(Draderex.Droid.CustomCompressionDroid))]
namespace Draderex.Droid
{
    /// <summary>
    /// The compression the app and the web service share: UTF-8 text, GZip, then Base64.
    /// </summary>
    public class CustomCompressionDroid : ICustomCompression
    {
        public string CompressString(string text)
        {
            return CompressString2(Encoding.UTF8.GetBytes(text));
        }

        public string CompressString2(byte[] buffer)
        {
            using (var output = new MemoryStream())
            {
                // The GZip stream is disposed before output is read because disposal writes the
                // final block and footer; reading inside this block would give truncated data.
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(buffer, 0, buffer.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public string DecompressString(string compressedText)
        {
            return Encoding.UTF8.GetString(DecompressString2(compressedText));
        }

        public byte[] DecompressString2(string compressedText)
        {
            // Input that is not Base64 throws FormatException, and Base64 that is not GZip data
            // throws while decompressing; nothing here catches either.
            using (var input = new MemoryStream(Convert.FromBase64String(compressedText)))
            using (var zip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}

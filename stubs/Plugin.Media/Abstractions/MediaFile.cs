// Stand-in for Plugin.Media: a photo handed over by the camera or the gallery.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        /// <summary>Nothing is held open here; the file stays where it is.</summary>
        public void Dispose()
        {
        }
    }
}

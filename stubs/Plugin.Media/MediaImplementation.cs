// Stand-in for Plugin.Media: the camera and the gallery; both hand over a copy of the image file named by DRADEREX_CAMERA_IMAGE.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public class MediaImplementation
    {
        /// <summary>The environment variable naming the image the camera sees and the gallery holds.</summary>
        const string ImageVariable = "DRADEREX_CAMERA_IMAGE";

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        /// <summary>Copies the image under options.Directory in a temporary folder; null (cancelled) when there is no image.</summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(CopyImage(Path.Combine("Camera", options?.Directory ?? "")));
        }

        /// <summary>Copies the image into a temporary folder; null (cancelled) when there is no image.</summary>
        public Task<MediaFile> PickPhotoAsync()
        {
            return Task.FromResult(CopyImage("Gallery"));
        }

        static MediaFile CopyImage(string folder)
        {
            var source = Environment.GetEnvironmentVariable(ImageVariable);
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
                return null;
            var directory = Path.Combine(Path.GetTempPath(), "Plugin.Media", folder);
            Directory.CreateDirectory(directory);
            var name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + Path.GetExtension(source);
            var path = Path.Combine(directory, name);
            File.Copy(source, path, true);
            return new MediaFile(path);
        }
    }
}

// Stand-in for Plugin.Media: what the app asks of the camera; only Directory has an effect here.
namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public bool SaveToAlbum { get; set; }

        public int CompressionQuality { get; set; }

        public int CustomPhotoSize { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public int? MaxWidthHeight { get; set; }

        public CameraDevice DefaultCamera { get; set; }
    }
}

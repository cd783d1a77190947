// Stand-in for ZXing.Net.Mobile: the camera scanner; it "sees" the image file named by DRADEREX_CAMERA_IMAGE and decodes it with ZXing.Net.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SkiaSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        const string ImageVariable = "DRADEREX_CAMERA_IMAGE";

        /// <summary>The code in the camera's image, or null (cancelled) when there is no image or no code in it.</summary>
        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            return Task.Run(() => Decode(options ?? new MobileBarcodeScanningOptions()));
        }

        static Result Decode(MobileBarcodeScanningOptions options)
        {
            var path = Environment.GetEnvironmentVariable(ImageVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            using (var decoded = SKBitmap.Decode(path))
            {
                if (decoded == null)
                    return null;
                using (var bitmap = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul)))
                {
                    using (var canvas = new SKCanvas(bitmap))
                    {
                        // A transparent pixel counts as white paper, not black ink.
                        canvas.Clear(SKColors.White);
                        canvas.DrawBitmap(decoded, 0, 0);
                    }
                    var pixels = new byte[bitmap.Width * bitmap.Height * 4];
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        var row = bitmap.GetPixels() + y * bitmap.RowBytes;
                        Marshal.Copy(row, pixels, y * bitmap.Width * 4, bitmap.Width * 4);
                    }
                    var source = new RGBLuminanceSource(pixels, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                    var reader = new BarcodeReaderGeneric
                    {
                        AutoRotate = options.AutoRotate,
                        Options = { TryHarder = options.TryHarder },
                        TryInverted = options.TryInverted,
                    };
                    return reader.Decode(source);
                }
            }
        }
    }
}

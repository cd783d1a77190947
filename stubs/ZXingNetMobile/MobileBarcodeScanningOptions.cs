// Stand-in for ZXing.Net.Mobile: how hard the scanner looks; passed on to ZXing.Net's reader.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool TryHarder { get; set; }

        public bool TryInverted { get; set; }

        public bool AutoRotate { get; set; }
    }
}

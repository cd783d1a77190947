// Stand-in for SkiaSharp.Views.Forms: the kinds of touch the device sends.
namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released,
    }
}

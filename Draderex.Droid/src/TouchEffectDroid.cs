using Xamarin.Forms;

[assembly: ResolutionGroupName("Draderex")]
[assembly: ExportEffect(typeof(Draderex.Droid.TouchEffectDroid), "TouchEffect")]
namespace Draderex.Droid
{
    /// <summary>
    /// The platform side of TouchTracking.TouchEffect ("Draderex.TouchEffect"). On a phone it
    /// listens to the native view's touches and hands each one to the element's TouchEffect
    /// (OnTouchAction). Here the device stand-in is the native side: its touch command calls
    /// OnTouchAction of the element's TouchEffect itself, so there is nothing to hook.
    /// </summary>
    public class TouchEffectDroid : PlatformEffect<object, object>
    {
        protected override void OnAttached()
        {
        }

        protected override void OnDetached()
        {
        }
    }
}

// Stand-in for the Grial UI kit's PickerRendererHelper (UXDivers.Artina.Shared.Droid): turns a picker's horizontal placement into the native text gravity.
using System;
using System.ComponentModel;
using Android.Views;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    public class PickerRendererHelper
    {
        readonly Action<GravityFlags> _setTextAlignment;

        public PickerRendererHelper(Action<GravityFlags> setTextAlignment)
        {
            _setTextAlignment = setTextAlignment ?? throw new ArgumentNullException(nameof(setTextAlignment));
        }

        /// <summary>Applies the gravity that matches the picker's HorizontalOptions (start, centre or end; fill reads as start).</summary>
        public void UpdateTextAlignment(View picker)
        {
            if (picker == null)
            {
                return;
            }

            GravityFlags horizontal;
            switch (picker.HorizontalOptions.Alignment)
            {
                case LayoutAlignment.Center:
                    horizontal = GravityFlags.CenterHorizontal;
                    break;
                case LayoutAlignment.End:
                    horizontal = GravityFlags.End;
                    break;
                default:
                    horizontal = GravityFlags.Start;
                    break;
            }

            _setTextAlignment(horizontal | GravityFlags.CenterVertical);
        }

        /// <summary>Re-applies the gravity when the picker's HorizontalOptions change.</summary>
        public void OnElementPropertyChanged(Element element, PropertyChangedEventArgs e)
        {
            if (e?.PropertyName == View.HorizontalOptionsProperty.PropertyName && element is View view)
            {
                UpdateTextAlignment(view);
            }
        }
    }
}

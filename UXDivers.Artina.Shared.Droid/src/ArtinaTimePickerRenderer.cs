/*
 * Renders a Xamarin.Forms TimePicker on Android, passing alignment work to a PickerRendererHelper
 * that applies gravity to the native control through the SetTextAlignment callback.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using UXDivers.Artina.Shared.Licensing;
using Xamarin.Forms.Platform.Android;
using TimePicker = Xamarin.Forms.TimePicker;

namespace UXDivers.Artina.Shared
{
	public class ArtinaTimePickerRenderer : TimePickerRenderer
	{
		readonly PickerRendererHelper _helper;

		#region Constructors

		public ArtinaTimePickerRenderer()
		{
			Licensing.LicenseManager.VerifyUIKitInitialized();
			_helper = new PickerRendererHelper(SetTextAlignment);
		}

		#endregion

		#region Methods

		protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
		{
			base.OnElementChanged(e);

			// A null new element means the renderer is being detached, and without a native
			// control there is nothing to align.
			if (e.NewElement == null || Control == null)
			{
				return;
			}

			_helper.UpdateTextAlignment(e.NewElement);
		}

		void SetTextAlignment(GravityFlags gravity)
		{
			Control.Gravity = gravity;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// The helper gets the current Element rather than the sender.
			_helper.OnElementPropertyChanged(Element, e);
		}

		#endregion
	}
}

/*
 * Holds display data for one lamp scene: text and image fields, lamp identifiers, and white and
 * RGB values as strings for a phase and a bis phase, each with its own color, plus a checked flag.
 */
using Newtonsoft.Json;

namespace Draderex
{
	public class LampSceneDetails
	{
		/// <summary>
		/// Backs IsChecked and starts true, so an instance made by either constructor is checked
		/// until set otherwise.
		/// </summary>
		bool _isChecked = true;

		public LampSceneDetails()
		{
		}

		/// <summary>
		/// With isfake true, fills the display fields with empty text, a shown Transparent
		/// background, notification mode and a zero badge; with false, every property keeps its
		/// default.
		/// </summary>
		public LampSceneDetails(bool isfake)
		{

			if (isfake)
			{
				Title = "";
				Body = "";
				Avatar = "";
				BackgroundColor = "Transparent";
				ShowBackgroundColor = true;
				IsNotification = true;
				BackgroundImage = "";
				Icon = "";
				Badge = 0;
			}
		}

		public string Title { get; set; }

		public string Body { get; set; }

		public string Avatar { get; set; }

		public string BackgroundColor { get; set; }

		public string BackgroundImage { get; set; }

		public bool ShowBackgroundColor { get; set; }

		public bool IsNotification { get; set; }

		public string Icon { get; set; }

		public int Badge { get; set; }

		public string LampName { get; set; }

		public string IdLampMasterUser { get; set; }

		public string IdLamp { get; set; }

		public string WhitePhaseSceneValue { get; set; }

		public bool ShowWhitePhaseSceneValue { get; set; }

		public bool ShowPhaseSceneValueRGB { get; set; }

		public string RedPhaseSceneValue { get; set; }

		public string GreenPhaseSceneValue { get; set; }

		public string BluePhaseSceneValue { get; set; }

		/// <summary>
		/// Set apart from the red, green and blue strings; nothing here keeps them in step.
		/// </summary>
		public Xamarin.Forms.Color PhaseColor { get; set; }

		public bool ShowColorBisPhaseSceneValue { get; set; }

		public string WhiteBisPhaseSceneValue { get; set; }

		public bool ShowWhiteBisPhaseSceneValue { get; set; }

		public bool ShowBisPhaseSceneValueRGB { get; set; }

		public string RedBisPhaseSceneValue { get; set; }

		public string GreenBisPhaseSceneValue { get; set; }

		public string BlueBisPhaseSceneValue { get; set; }

		public Xamarin.Forms.Color BisPhaseColor { get; set; }

		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				_isChecked = value;
			}
		}
	}
}

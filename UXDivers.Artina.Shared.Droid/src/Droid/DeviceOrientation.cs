/*
 * Exposes the Android device orientation to shared code through a locator that hands out one
 * lazily created DeviceOrientation. Init must store the activity before Orientation is read,
 * because the orientation comes from that activity's resource configuration. If no activity is
 * stored, reading Orientation throws, except inside the previewer, where it returns Portrait.
 * NotifyOrientationChanged re-reads the orientation and raises OrientationChanged only when it
 * differs from the last value recorded.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared.Droid
{
	public class DeviceOrientationLocator : IDeviceOrientationServiceLocator
	{
		public IDeviceOrientation Service
		{
			get
			{
                return DeviceOrientation.Instance;
			}
		}

		internal static void Init(Activity activity)
		{
            DeviceOrientation.Instance.Activity = activity;
		}

		/// <summary>
		/// Called from the platform side when the configuration may have changed; repeated calls
		/// with no real change raise no event.
		/// </summary>
		public static void NotifyOrientationChanged()
		{
			DeviceOrientation.Instance.ProcessOrientationChange();
		}
	}

	class DeviceOrientation : IDeviceOrientation
	{
		private static DeviceOrientation _instance;

		#region Constructors

		private DeviceOrientation()
		{}

		#endregion


		#region Properties

		public static DeviceOrientation Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new DeviceOrientation();
				}

				return _instance;
			}
		}

		internal Activity Activity { get; set; }

		/// <summary>
		/// Starts at the enum's default value, so the first check raises the event whenever the
		/// current orientation differs from that default.
		/// </summary>
		public DeviceOrientations _lastKnownOrientation;

		#endregion

		#region Methods

		internal void ProcessOrientationChange()
		{
			DeviceOrientations deviceOrientation = Orientation;
			if (_lastKnownOrientation != deviceOrientation)
			{
				_lastKnownOrientation = deviceOrientation;

				if(OrientationChanged != null)
				{
					// Raised with a null sender and null args, so handlers must read Orientation
					// themselves.
					OrientationChanged(null, null);
				}
			}
		}

		public DeviceOrientations Orientation
		{
			get
			{
                if (Activity == null)
				{
					var verifier = DependencyService.Get<Licensing.ILicenseVerifier>();
                    if (verifier != null && verifier.IsInsidePreviewer())
                    {
                        return DeviceOrientations.Portrait;
                    }

					throw new GrialException("Device Orientation helper not initialized.");
				}

                var orientation = Activity.Resources.Configuration.Orientation;
				if(orientation == Android.Content.Res.Orientation.Portrait)
				{
					return DeviceOrientations.Portrait;
				}
				else if (orientation == Android.Content.Res.Orientation.Landscape)
				{
					return DeviceOrientations.Landscape;
				}

				// Probably "undefined". 
				return DeviceOrientations.Undefined;
			}
		}

		public bool IsPortrait
		{
			get
			{
				return this.Orientation == DeviceOrientations.Portrait;
			}
		}

		public bool IsLandscape
		{
			get
			{
				return this.Orientation == DeviceOrientations.Landscape;
			}
		}

		#endregion

		public event EventHandler OrientationChanged;
    }
}

/*
 * Measures the full screen size in pixels once, when the object is constructed, from the default
 * display of the window manager service. On API level 11 and above it asks for the real size,
 * which includes system bars. If that method is missing at run time, it falls back to the
 * display's own Width and Height. Older levels read display metrics instead, and the two sizes
 * cannot be changed afterwards.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Android.App;
using Android.Graphics;


namespace UXDivers.Artina.Shared.Droid
{
	[Obsolete]
	public class DeviceSize : IDeviceSize
	{
		#region Constructors

		public DeviceSize()
		{
            IWindowManager wm = Application.Context.GetSystemService("window").JavaCast<IWindowManager>();
            if ((int)Build.VERSION.SdkInt >= 11)
            {
                Point realSize = new Point();
                try
                {
                    wm.DefaultDisplay.GetRealSize(realSize);
                    ScreenHeight = realSize.Y;
                    ScreenWidth = realSize.X;
                }
                catch (Java.Lang.NoSuchMethodError )
                {
                    // Reached when the device lacks GetRealSize and the call throws
                    // NoSuchMethodError.
                    ScreenHeight = wm.DefaultDisplay.Height;
                    ScreenWidth = wm.DefaultDisplay.Width;
                }
            }
            else
            {
                // Alternative way: this will not take into consideration the status and navigation bar
                Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
                wm.DefaultDisplay.GetMetrics(displayMetrics);
                ScreenHeight = displayMetrics.HeightPixels;
                ScreenWidth = displayMetrics.WidthPixels;
            }
		}

		#endregion

		public int ScreenWidth
		{
			get;
			private set;
		}

		public int ScreenHeight
		{
			get;
			private set;
		}
	}
}

using System;
using SkiaSharp.Views.Forms;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class DynamicSceneSettingsColorPage : ContentPage
	{
		// The parameterless constructor repeated by DynamicSceneSettingsColorPage.xaml.cs (which also
		// sets up the sample); cut unchanged from DynamicSceneSettingsColorPage.View.cs.

		public DynamicSceneSettingsColorPage ()
		{
			// The view tree is built entirely in code by the private InitializeComponent below.
			this.InitializeComponent ();
		}
	}
}

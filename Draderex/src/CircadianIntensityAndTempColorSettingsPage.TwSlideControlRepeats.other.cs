/*
 * Declares the state properties of the nested TWSlideControl: whether it changed, whether its lamp
 * is on, an identifier and the lamp driver it acts on.
 */
using Plugin.BLE.Abstractions.Contracts;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using TouchTracking;
using Xamarin.Forms;

namespace Draderex
{
	public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
	{
		private partial class TWSlideControl : ICUstomControl
		{
			// Properties repeated, identical, in CircadianIntensityAndTempColorSettingsPage.ControlTypes.cs; cut from .RgbwAndTwSlideControls.cs.
			public virtual bool isChanged { get; set; }
			public bool IsLampOn { get; set; }
			public Guid Id { get; set; }
			/// <summary>
			/// Nothing here gives it a value, so it stays null until assigned.
			/// </summary>
			public LampDriverDetails CurrentDriver { get; set; }
		}
	}
}

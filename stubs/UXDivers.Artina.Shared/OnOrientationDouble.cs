// Stand-in for the Grial UI kit: OnOrientationDouble, a double chosen by device type and orientation.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// Gives one of its values by device type and orientation. Here the device is always a phone
    /// in portrait, so it gives PortraitPhone when set, else Default. Set on a GridLength property
    /// (a ColumnDefinition's Width) it gives that many units as a GridLength.
    /// </summary>
    public class OnOrientationDouble : IMarkupExtension
    {
        double? _portraitPhone;

        public double Default { get; set; }

        public double PortraitPhone
        {
            get { return _portraitPhone ?? Default; }
            set { _portraitPhone = value; }
        }

        public double LandscapePhone { get; set; }

        public double PortraitTablet { get; set; }

        public double LandscapeTablet { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            double value = PortraitPhone;
            if (TargetType(serviceProvider) == typeof(GridLength))
            {
                return new GridLength(value);
            }
            return value;
        }

        static Type TargetType(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            switch (target?.TargetProperty)
            {
                case BindableProperty bindableProperty:
                    return bindableProperty.ReturnType;
                case PropertyInfo property:
                    return property.PropertyType;
                default:
                    return null;
            }
        }
    }
}

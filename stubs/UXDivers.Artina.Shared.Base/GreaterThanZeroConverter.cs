// Stand-in for the Grial UI kit: GreaterThanZeroConverter, true when the bound value is a number greater than zero.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// True only for a boxed number above zero; any other value, null included, gives false.
    /// </summary>
    public class GreaterThanZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

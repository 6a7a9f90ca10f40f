using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalbeZo.Converters
{
    /// <summary>
    /// The popups declare it as a resource but nothing binds through it; it hands the value on
    /// unchanged.
    /// </summary>
    public class UIConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

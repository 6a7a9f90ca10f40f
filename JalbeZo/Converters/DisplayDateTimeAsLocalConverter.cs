using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalbeZo.Converters
{
    /// <summary>
    /// A server time (UTC) shown as local date and time in the current culture, e.g.
    /// "24-12-2023 18:30"; anything that is not a DateTime gives "".
    /// </summary>
    public class DisplayDateTimeAsLocalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
                return date.ToLocalTime().ToString("g", culture);
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

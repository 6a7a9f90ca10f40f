using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalbeZo.Converters
{
    /// <summary>
    /// Gives TrueObject for true and FalseObject otherwise; back again, TrueObject gives true.
    /// </summary>
    public class BoolToObjectConverter : IValueConverter
    {
        public object TrueObject { get; set; }
        public object FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueObject);
        }
    }
}

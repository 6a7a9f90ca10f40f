using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalbeZo.Converters
{
    /// <summary>
    /// An absolute http(s) address becomes an image source loaded from that address; anything
    /// else gives null.
    /// </summary>
    public class UrlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s && Uri.TryCreate(s, UriKind.Absolute, out var uri))
                return ImageSource.FromUri(uri);
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

using System;
using System.Globalization;
using Xamarin.Forms;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Converters
{
    /// <summary>
    /// Shows a date as DateIxlevel's "today at / yesterday at / date" text; anything that is not
    /// a DateTime gives an empty string.
    /// </summary>
    public class DisplaySinceConverterIxlevel : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                return DateIxlevel.Current.GetDateSinceTranslated(date);
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

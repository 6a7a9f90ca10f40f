using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace JalbeZo.Converters
{
    /// <summary>
    /// true for null, an empty string, an empty list or a number equal to 0; the parameter "Not"
    /// turns the answer round. Example: FacebookId 0 gives true, with "Not" false.
    /// </summary>
    public class IsEmptyOrZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool empty;
            if (value == null)
                empty = true;
            else if (value is string s)
                empty = s.Length == 0;
            else if (value is ICollection c)
                empty = c.Count == 0;
            else if (value.GetType().IsPrimitive || value is decimal)
                empty = System.Convert.ToDouble(value, CultureInfo.InvariantCulture) == 0;
            else
                empty = false;
            return "Not".Equals(parameter) ? !empty : empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

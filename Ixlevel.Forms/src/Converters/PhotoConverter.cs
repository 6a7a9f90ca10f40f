/*
 * Turns a photo path or Uri into a sized photo URL through UtilIxlevel.GetPhotoUrl, using the
 * parameter as the size name. Any failure is swallowed and gives an empty string.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;

namespace Ixlevel.Forms.Converters
{
    public class PhotoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value is treated as an empty path and still goes through GetPhotoUrl.
            if (value == null) {
                value = "";
            }
            try
            {
                string photoPath = "";
                // The full type name is compared, so only an exact System.Uri takes the ToString
                // path. Any other non-string value fails the cast below and returns an empty
                // string.
                if (value.GetType().ToString().Equals("System.Uri")){
                    photoPath = value.ToString();
                }
                else
                {
                    photoPath = (string)value;
                }
                string sizeString = "Icon";
                // A null or empty parameter keeps the default Icon size.
                if(parameter != null) {
                    if(!parameter.Equals("")) {
                        sizeString = parameter.ToString();
                    }
                }
                return UtilIxlevel.Current.GetPhotoUrl(photoPath, sizeString);
                
            }
            catch (Exception)
            {

            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

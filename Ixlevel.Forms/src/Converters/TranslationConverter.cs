/*
 * Returns the translation of the key passed as parameter whenever the bound value is not null; the
 * value's content is never read. A null value, a null or empty key, or an exception, which is
 * logged, gives an empty string.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using JalbeZo.Helpers;
using IxlevelShared;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Extensions;

namespace Ixlevel.Forms.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if(value == null) {
                    return "";
                }
                string translationKey = "";
                if (parameter!=null) {
                    // A parameter that is not a string fails this cast, is logged, and gives an
                    // empty string.
                    translationKey = (string)parameter;
                }

                if (translationKey.Equals(""))
                {
                    return "";
                }
                return Translation.Current.GetTranslation(translationKey);
            }
            catch (Exception e)
            {
                Log.Current.Exception(e, "");
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

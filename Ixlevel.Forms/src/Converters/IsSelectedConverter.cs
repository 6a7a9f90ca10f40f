/*
 * Colours a language entry by whether it is the language chosen for new games. The selected
 * language is dark green and any other language is red. A null value gives transparent, and any
 * parameter other than Languages gives black.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using IxlevelShared;

using JalbeZo.Helpers;

namespace Ixlevel.Forms.Converters
{
    public class IsSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null) {
                return Color.Transparent;
            }
            if (parameter.Equals("Languages"))
            {
                bssLanguageSimple language = (bssLanguageSimple)value;
                // The selected language is read from settings on each conversion, so the colour
                // follows the setting as it is when the binding updates.
                if (language.LanguageId == Helpers.Settings.Current.GameNewLanguageId)
                {
                    return Color.DarkGreen;
                }
                else return Color.Red;
            }
            return Color.Black;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

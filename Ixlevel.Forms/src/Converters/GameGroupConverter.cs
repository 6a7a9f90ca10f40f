/*
 * Tells a binding whether a grouped game has a CollectionSort of 3. The result is false for a null
 * value and for any other sort value.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using JalbeZo.Helpers;
using IxlevelShared;

namespace Ixlevel.Forms.Converters
{
    public class GameGroupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null) {
                return false;
            }
            // A non-null value that is not a grouped game throws here, because this converter has
            // no catch.
            bssGroupedGame game = (bssGroupedGame)value;
            if (game.CollectionSort == 3)
            {
                return true;
            }
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            return value;
        }
    }
}

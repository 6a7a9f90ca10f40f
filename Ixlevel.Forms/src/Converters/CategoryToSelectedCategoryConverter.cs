using System;
using System.Globalization;
using Xamarin.Forms;
using IxlevelShared;

namespace Ixlevel.Forms.Converters
{
    /// <summary>
    /// True when the category is one of the categories chosen for a new game; a parameter of
    /// "Not" inverts it.
    /// </summary>
    public class CategoryToSelectedCategoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var category = value as bssCategorySimpleUI;
            if (category == null)
            {
                return false;
            }
            return "Not".Equals(parameter) ? category.IsSelectedNot : category.IsSelected;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

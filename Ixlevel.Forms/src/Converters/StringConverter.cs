/*
 * Translates a key from the parameter, or attaches a translated text to the bound value. A
 * parameter without a semicolon is itself the translation key. A parameter of the form type;key
 * puts the translation of key left or right of the value, with or without a space. A null value,
 * an empty parameter or an exception gives an empty string.
 */
using System;
using System.Globalization;
using Ixlevel.Forms.Helpers;
using Xamarin.Forms;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Converters
{
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return "";
                }
                string p = "";
                if (parameter!=null) {
                    p  = (string)parameter;
                }
                
                if (p.Equals(""))
                {
                    return "";
                }
                if (p.Contains(";"))
                {
                    // Only the first two fields of the parameter are read; further fields are
                    // ignored.
                    string type = p.Split(';')[0];
                    string tranKey = p.Split(';')[1];
                    // For example AddRightSpace;Points with value 12 gives "12", a space, then the
                    // translation of Points.
                    if (type.Equals("AddLeft"))
                    {
                        return Translation.Current.GetTranslation(tranKey)+value;
                    }
                    if (type.Equals("AddLeftSpace"))
                    {
                        return Translation.Current.GetTranslation(tranKey) + " " + value;
                    }
                    else if (type.Equals("AddRight"))
                    {
                        return value + Translation.Current.GetTranslation(tranKey);
                    }
                    else if (type.Equals("AddRightSpace"))
                    {
                        return value + " " + Translation.Current.GetTranslation(tranKey);
                    }
                    // An unknown type returns the value unchanged and untranslated.
                    return value;
                }
                else
                {
                    // The bound value is not used here; it only has to be non-null to reach this
                    // line.
                    return Translation.Current.GetTranslation(p);
                }
            }
            catch (Exception e)
            {
                Log.Current.Exception(e);
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
    
}

/*
 * Formats profile data for bindings: an achievement becomes a platform image resource name or
 * accessibility text, and a name is shortened to a first name. The parameter selects the case. A
 * null value or an unknown parameter gives an empty string, and a null parameter acts as an empty
 * one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Essentials;
using Xamarin.Forms;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Converters
{

    public class ProfileConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            string p = "";
            if(parameter != null) {
                p = (string)parameter;
            }
            if (p.Equals("Achievement"))
            {
                bssAchievement achievement = (bssAchievement)value;
                string ret = "";

                // The file name after the last slash is taken and its last four characters are
                // dropped. On iOS that is the result. On Android it gets an ach_ prefix, with +
                // replaced by plus and - by an underscore, so a/b/x-2+.png gives x-2+ on iOS and
                // ach_x_2plus on Android. Other platforms get an empty string.
                if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    ret = achievement.ImagePath.Substring(achievement.ImagePath.LastIndexOf('/') + 1).Remove(achievement.ImagePath.Substring(achievement.ImagePath.LastIndexOf('/') + 1).Length - 4);
                }
                else if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Android)
                {
                    ret = "ach_" + achievement.ImagePath.Substring(achievement.ImagePath.LastIndexOf('/') + 1).Remove(achievement.ImagePath.Substring(achievement.ImagePath.LastIndexOf('/') + 1).Length - 4).Replace("+", "plus").Replace("-", "_");
                }
                Log.Current.WriteLine("Generated achievement tag : " + ret);
                return ret;
            }
            if (p.Equals("AchievementAcc"))
            {
                bssAchievement achievement = (bssAchievement)value;
                // A number above zero goes before the title: 5 and Wins gives the translated
                // AccMedal text, " : 5 Wins". A zero number shows the title alone.
                return "AccMedal".Translate() + " : " + (achievement.Number > 0 ? achievement.Number + " " + achievement.Title : achievement.Title);
            }
            if (p.StartsWith("Firstname"))
            {
                // The number after the semicolon is the length limit passed on, so Firstname;10
                // passes 10. A missing or non-numeric number, and a parameter with no semicolon,
                // fall back to 100.
                if (p.Contains(";")) {
                    try
                    {
                        return UtilIxlevel.Current.GetFirstName((string)value, int.Parse(p.Split(';')[1]));
                    }catch(Exception)
                    {
                        return UtilIxlevel.Current.GetFirstName((string)value, 100);
                    }
                }
                
                return UtilIxlevel.Current.GetFirstName((string)value, 100);
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

/*
 * Exposes a shared DateIxlevelHelper through a lazily created static property. The helper turns a
 * timestamp into short display text. A timestamp from today gives a translated "today at" plus the
 * time, and one from yesterday gives "yesterday at" plus the time. Any other date gives the
 * culture's short date.
 */
using System;

namespace JalbeZo.Helpers
{
    /// <summary>
    /// Holds one lazily created DateIxlevelHelper shared by the whole app.
    /// </summary>
    public class DateIxlevel
    {
        public DateIxlevel() { }
        /// <summary>
        /// With PublicationOnly, threads racing on first access may each build a helper, but all of
        /// them receive the same published instance.
        /// </summary>
        public static DateIxlevelHelper Current
        {
            get
            {
                var ret = DateIxlevelHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        private static DateIxlevelHelper CreateImplementation()
        {
            return new DateIxlevelHelper();
        }
        private static readonly Lazy<DateIxlevelHelper> DateIxlevelHelperImplementation = new Lazy<DateIxlevelHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }


    public class DateIxlevelHelper
    {
        public DateIxlevelHelper() { }
        
        public string GetDateSinceTranslated(DateTime date)
        {
            if (date.Equals(null))
            {
                return "";
            }

            DateTime today         = DateTime.Now;
            DateTime yesterday = DateTime.Now.AddDays(-1);

            // This compares calendar day parts against local now, not elapsed hours, so 23:59
            // yesterday still shows as yesterday.
            if (today.Year == date.Year && today.Month == date.Month && today.Day == date.Day)
            {

                // When the translated text contains that word, only the time is returned, without
                // a prefix.
                if (Ixlevel.Forms.Extensions.Extension.Translate("TodayAt").Contains("Сегодня"))
                {
                    return date.ToShortTimeString();
                }
                else
                {
                    return Ixlevel.Forms.Extensions.Extension.Translate("TodayAt") + " " + date.ToShortTimeString();
                }
                               
            }
            else if (yesterday.Year == date.Year && yesterday.Month == date.Month && yesterday.Day == date.Day)
            {
                return Ixlevel.Forms.Extensions.Extension.Translate("YesterdayAt") + " " + date.ToShortTimeString();
            }
            else
            {
                // Older dates, and also future dates such as tomorrow, fall through to the short
                // date format of the current culture.
                return date.ToShortDateString();
            }
        }
        
    }
}

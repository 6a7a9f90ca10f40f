/*
 * Turns tournaments, tournament questions and players into text and flags for bindings, and the
 * parameter's text before any semicolon picks the case. The question and player cases run first
 * and read the value as such. All later cases cast it to a tournament. Time-based flags compare
 * the start and end dates with DateTime.Now and check membership against the signed-in user's id
 * from the session. GetNiceDate writes dates relative to today. Exceptions are logged and, like
 * unknown parameters, give an empty string.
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
    public class TournementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string p = (string)parameter;
                if (p.Contains(";"))
                {
                    p = p.Split(';')[0];
                }
                if (p.Equals("IsQuestionFuture"))
                {
                    // This only reports whether a question is present: null gives false and any
                    // question gives true. A value of another type throws, and the outer catch
                    // returns an empty string.
                    bssTournementQuestion question = (bssTournementQuestion)value;
                    if (question == null)
                    {
                        return false;
                    }
                    return true;
                }
                if (p.Equals("IsPlayerMe"))
                {
                    try {
                        bssTournementPlayer player = (bssTournementPlayer)value;
                        // A null player skips both returns and falls through. The null then
                        // reaches the tournament check below, so the result is an empty string
                        // rather than false.
                        if(player != null) {
                            if(player.UserId == Session.Current.User.UserId) {
                                return true;
                            }else{
                                return false;
                            }
                        }
                    } catch(System.Exception) {
                        // A value that is not a player gives false here instead of reaching the
                        // outer catch.
                        return false;
                    } 
                }
                bssTournement tournement = (bssTournement)value;

                if (tournement == null)
                {
                    return "";
                }

                if (p.Equals("Period"))
                {
                    string dateStart = GetNiceDate(tournement.StartDate);
                    string dateEnd = "";
                    // The end drops its date only when start and end share the calendar day, so
                    // 14:00 to 16:00 on one day gives "<start> -> 16:00". Any other end, including
                    // one in the same month on another day, goes through GetNiceDate.
                    if(tournement.StartDate.Year == tournement.EndDate.Year) {
                        if(tournement.StartDate.Month == tournement.EndDate.Month) {
                            if(tournement.StartDate.Day == tournement.EndDate.Day) {
                                dateEnd = tournement.EndDate.ToShortTimeString();
                            }
                            else {
                                dateEnd = GetNiceDate(tournement.EndDate);
                            }
                        }
                        else {
                            dateEnd = GetNiceDate(tournement.EndDate);
                        }
                    }
                    else {
                        dateEnd = GetNiceDate(tournement.EndDate);
                    }
                    return dateStart + " -> " + dateEnd;
                }
                if (p.Equals("PlayersCount"))
                {
                    // A PlayersMax of 0 means no cap, so only the count shows: 7 of 20 gives "7 /
                    // 20", while 7 with no cap gives "7".
                    if (tournement.PlayersMax > 0)
                    {
                        return tournement.PlayersCount.ToString() + " / " + tournement.PlayersMax.ToString();
                    }
                    return tournement.PlayersCount.ToString();
                }
                if (p.Equals("TournementDetails") || p.Equals("GameDetails"))
                {

                    // Both parameters give the point range and question count, so 100, 500 and 10
                    // give "100-500, 10", a space and the translated Questions.
                    return tournement.StartPoint.ToString() + "-" + tournement.EndPoint.ToString() + ", " + tournement.QuestionCount.ToString() + " " + "Questions".Translate();

                }
                if (p.Equals("TotalTokens"))
                {
                    return tournement.GetTotalTokens();
                }
                if (p.Equals("IsPlayNow"))
                {
                    // IsPlayNow and IsContinue share the open window, after the start and up to
                    // and including the end. They differ only in whether the user is already
                    // listed, so at most one of them is true.
                    if (DateTime.Now > tournement.StartDate && DateTime.Now <= tournement.EndDate && !tournement.PlayerIds.Contains(Session.Current.User.UserId))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (p.Equals("IsContinue"))
                {
                    if (DateTime.Now > tournement.StartDate && DateTime.Now <= tournement.EndDate && tournement.PlayerIds.Contains(Session.Current.User.UserId))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (p.Equals("IsReserve"))
                {
                    bool isPlayer = tournement.PlayerIds.Contains(Session.Current.User.UserId);
                    if (tournement.StartDate > DateTime.Now)
                    {
                        // A PlayersMax of 0 sets no limit. Otherwise it passes while the count is
                        // below PlayersMax, so a full tournament offers no reservation. A
                        // reservation also needs a future start and a user who is not yet listed.
                        if ((tournement.PlayersMax.Equals(0) || tournement.PlayersCount < tournement.PlayersMax) && !isPlayer)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return false;

                }
                if (p.Equals("IsCancel"))
                {
                    bool isPlayer = tournement.PlayerIds.Contains(Session.Current.User.UserId);
                    // Cancelling needs a future start and the user already listed among the
                    // players, so it is never true together with IsReserve.
                    if (tournement.StartDate > DateTime.Now && isPlayer)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (p.Equals("IsExpired"))
                {
                    // A tournament that ends exactly now is not expired yet, which matches the
                    // inclusive end test of the play flags.
                    if (tournement.EndDate < DateTime.Now)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }


            }
            catch (Exception e)
            {
                Log.Current.Exception(e);
            }
            return "";
        }
        /// <summary>
        /// Describes a date relative to the local current day. Today, yesterday and tomorrow get
        /// their translated prefix and the short time. Any other date gets the short date, the
        /// TimeAt translation when it is not empty, and the time. Only the calendar day is
        /// compared, not a 24-hour distance, so 23:00 yesterday still counts as yesterday at 00:30.
        /// </summary>
        public string GetNiceDate(DateTime d)
        {
            DateTime now = DateTime.Now;
            DateTime yesterday = DateTime.Now.AddDays(-1);
            DateTime tomorrow = DateTime.Now.AddDays(+1);
            if (now.Year == d.Year && now.Month == d.Month && now.Day == d.Day)
            {
                string todayAt = "TodayAt".Translate();
                // When the today text contains that word, only the time is returned, with no
                // prefix.
                if (todayAt.Contains("Сегодня"))
                {
                    return d.ToShortTimeString();
                }
                else {
                    return todayAt.Trim() + " " + d.ToShortTimeString();
                }
            }
            if (yesterday.Year == d.Year && yesterday.Month == d.Month && yesterday.Day == d.Day)
            {
                return "YesterdayAt".Translate().Trim() + " " + d.ToShortTimeString();
            }
            if (tomorrow.Year == d.Year && tomorrow.Month == d.Month && tomorrow.Day == d.Day)
            {
                return "TomorrowAt".Translate().Trim() + " " + d.ToShortTimeString();
            }
            // With an empty TimeAt translation, the result is just the date and time separated by
            // one space.
            return d.ToShortDateString() + " " + ("TimeAt".Translate().Equals("") ? "" : "TimeAt".Translate() + " ") + d.ToShortTimeString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

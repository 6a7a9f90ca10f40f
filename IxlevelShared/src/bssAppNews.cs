/*
 * Models in-app news items, plus two small messages that name a news item for a user, one marking
 * it read and one deleting it. The news constructor fills only the id, time and content values and
 * forces IsVisible to false, so a new item stays hidden until a caller sets it.
 */
using System;

namespace IxlevelShared
{
    public class bssAppNews
    {
        public int NewsId { get; set; }
        public int LanguageId { get; set; }
        public DateTime Created { get; set; }
        public String Title { get; set; }
        public String ImageUrl { get; set; }
        public String Destination { get; set; }
        public String Html { get; set; }
        public Boolean IsVisible { get; set; }
        public int UsersSeen { get; set; }
        public String VersionFilter { get; set; }
        public Boolean ShowIOS { get; set; }
        public Boolean ShowAndroid { get; set; }
        public bssAppNews()
        {

        }

        /// <summary>
        /// LanguageId and UsersSeen stay 0, VersionFilter stays null, and ShowIOS and ShowAndroid
        /// stay false.
        /// </summary>
        public bssAppNews(
        int newsid, DateTime created, String title, String imageUrl, String destination, String html)
        {
            NewsId = newsid;
            Created = created;
            Title = title;
            ImageUrl = imageUrl;
            Destination = destination;
            Html = html;
            IsVisible = false;
        }
    }
    public class bssAppNewsRead
    {
        public long UserId;
        public int NewsId;
        public bssAppNewsRead(long UserId, int NewsId)
        {
            this.UserId = UserId;
            this.NewsId = NewsId;
        }
    }
    public class bssAppNewsDelete
    {
        /// <summary>
        /// UserId and the news id are int here, while bssAppNewsRead stores a long UserId.
        /// </summary>
        public int UserId;
        public int AppNewsId;
        public bssAppNewsDelete(int userId, int appNewsId)
        {
            UserId = userId;
            AppNewsId = appNewsId;
        }
    }
}

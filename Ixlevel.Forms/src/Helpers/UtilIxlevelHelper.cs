using System;
using System.Linq;
using IxlevelShared;
using Ixlevel.Forms.Extensions;

namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// Lazily created process-wide UtilIxlevelHelper, built on first access to Current.
    /// </summary>
    public class UtilIxlevel
    {
        public UtilIxlevel()
        {
        }

        static readonly Lazy<UtilIxlevelHelper> UtilIxlevelHelperImplementation = new Lazy<UtilIxlevelHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static UtilIxlevelHelper Current
        {
            get
            {
                var ret = UtilIxlevelHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        static UtilIxlevelHelper CreateImplementation()
        {
            return new UtilIxlevelHelper();
        }
    }

    /// <summary>
    /// Sizes set by IxlevelResources for the device, and the texts the game lists show.
    /// </summary>
    public class UtilIxlevelHelper
    {
        public double FontSizeMicro { get; set; } = 8;
        public double FontSizeSmall { get; set; } = 11;
        public double FontSize { get; set; } = 16;
        public double FontSizeLarge { get; set; } = 18;
        public double FontSizeXLarge { get; set; } = 22;
        public double FontSizeXXLarge { get; set; } = 25;

        public double AvatarSmallPPI { get; set; } = 40;
        public double AvatarPPI { get; set; } = 60;
        public double AvatarLargePPI { get; set; } = 120;
        public double AvatarFullPPI { get; set; } = 400;
        public double AvatarChatPPI { get; set; } = 130;

        public double AvatarSmallRounding { get; set; } = 15;
        public double AvatarRounding { get; set; } = 15;
        public double AvatarLargeRounding { get; set; } = 20;
        public double AvatarFullRounding { get; set; } = 25;
        public double AvatarChatRounding { get; set; } = 15;

        public bool IsVoiceOver => Xamarin.Forms.DependencyService.Get<Ixlevel.Forms.Dependency.IAccessibilityHelper>()?.IsVoiceOver() ?? false;

        /// <summary>
        /// Time left until the date as "2d 03:04:05", or "00:00:00" once it has passed.
        /// </summary>
        public string GetDateUntil(DateTime date)
        {
            var left = date - DateTime.Now;
            if (left.Ticks < 0)
            {
                left = TimeSpan.Zero;
            }
            return (left.Days > 0 ? left.Days + "d " : "") + left.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// The name a user has in the loaded games, "" when no game has the user.
        /// </summary>
        public string GetUsernameFromGames(long userId)
        {
            foreach (var game in Session.Current.Games)
            {
                if (game.UserId1 == userId)
                {
                    return game.UserName1;
                }
                if (game.UserId2 == userId)
                {
                    return game.UserName2;
                }
            }
            return "";
        }

        /// <summary>
        /// The name of the category a question belongs to in the loaded games.
        /// </summary>
        public string GetCategoryFromGames(int questionId)
        {
            foreach (var game in Session.Current.Games)
            {
                var category = game.Categories.Find(c => c.Questions.Exists(q => q.QuestionId == questionId));
                if (category != null)
                {
                    return category.CategoryName;
                }
            }
            return "";
        }

        /// <summary>
        /// The last move's message, or how long ago the game was last played.
        /// </summary>
        public string GetGamePlayedNew(bssGame game)
        {
            if (!game.LastPlayedMessage.Equals(""))
            {
                return game.LastPlayedMessage;
            }
            return "GameLastPlayed".Translate() + " " + GetTimeBadge(game.LastPlayed, Settings.Current.AppLanguageId);
        }

        public string GetGameStatusNew(bssGame game)
        {
            if (game.isGameFinished)
            {
                if (game.FlagWinnerUserId == 0)
                {
                    return "GameTied".Translate();
                }
                return game.FlagWinnerUserId == game.OpponentId ? "GameLost".Translate() : "GameWon".Translate();
            }
            return game.CurrentUserId == game.OpponentId ? "GameTheirTurn".Translate() : "GameYourTurn".Translate();
        }

        /// <summary>
        /// How many questions on the board nobody has answered yet.
        /// </summary>
        public string GetGameMovesLeft(bssGame game)
        {
            var left = game.Categories.Sum(c => c.Questions.Count(q => q.AnsweredUserId == 0));
            return left + " " + "GameMovesLeft".Translate();
        }

        /// <summary>
        /// Time since the date in its largest unit: minutes, hours or days, with the unit letters
        /// of the language (1 Danish, 3 Russian, else English).
        /// </summary>
        public string GetTimeBadge(DateTime date, int languageId)
        {
            string[] units = languageId == 1 ? new[] { "m", "t", "d" } : languageId == 3 ? new[] { "м", "ч", "д" } : new[] { "m", "h", "d" };
            var since = DateTime.Now - date;
            if (since.TotalHours < 1)
            {
                return Math.Max(0, (int)since.TotalMinutes) + units[0];
            }
            if (since.TotalDays < 1)
            {
                return (int)since.TotalHours + units[1];
            }
            return (int)since.TotalDays + units[2];
        }

        /// <summary>
        /// A photo URL under the session's image server, with the size in the query. A photo that
        /// is already a URL is used as it is; "relay.facebook;id" goes to the Facebook image server;
        /// no photo gives the server's default picture.
        /// </summary>
        public string GetPhotoUrl(string photo, string type)
        {
            var session = Session.Current.Session;
            if (photo.StartsWith("http"))
            {
                return photo;
            }
            if (photo.StartsWith("relay.facebook;"))
            {
                return (session != null ? session.ImageServerUrlFacebook : "") + photo.Substring(photo.IndexOf(";") + 1) + "?size=" + type;
            }
            if (photo.Equals(""))
            {
                photo = "default.png";
            }
            return (session != null ? session.ImageServerUrl : "") + photo + "?size=" + type;
        }

        /// <summary>
        /// Null while there is no image server to make an absolute address with (before a login).
        /// </summary>
        public Uri GetPhotoUri(string photo, string type)
        {
            return Uri.TryCreate(GetPhotoUrl(photo, type), UriKind.Absolute, out Uri uri) ? uri : null;
        }

        /// <summary>
        /// The first word of a name, cut to maxLength characters.
        /// </summary>
        public string GetFirstName(string name, int maxLength = 100)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            var first = name.Trim().Split(' ')[0];
            return first.Length > maxLength ? first.Substring(0, maxLength) : first;
        }
    }
}

/*
 * Drives the page for setting up a new quiz game. The player picks a language, difficulty, game
 * type and up to five categories, then sends a GameCreate package over the socket. The target is
 * the given opponent, a friend picked on a pushed friends page, or an id passed as the command
 * parameter. All choices live in Settings.Current, with category ids kept as a comma-separated
 * string where "0" means a random pick; each selection command writes that state and raises change
 * notifications for the bound lists and summaries. The server's reply comes back through
 * OnPackageReceived and is handled on the main thread. IsCommandBusy keeps the sending commands
 * from running twice at once.
 */
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    class GameAddVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        /// <summary>
        /// Same page as vmPage, kept with its concrete type so the commands can reach
        /// GetButtonAddGame, Close_Clicked and Navigation.
        /// </summary>
        private GameAddPage parent;
        /// <summary>
        /// May be null; CmdCreateQuiz then sends 0 as the opponent id instead of a user id.
        /// </summary>
        private bssUser opponent;
        private long OpponentUserId;

        public GameAddVM(GameAddPage parentPage, bssUser opponent)
        {
            vmPage = parentPage;
            parent = parentPage;

            this.opponent = opponent;

            // With no opponent, OpponentUserId stays 0 and the add button keeps its existing text.
            if (opponent != null)
            {
                this.OpponentUserId = opponent.UserId;

            }

            if (opponent != null)
            {
                parent.GetButtonAddGame().Text = "OpponentQuizCreate".Translate() + " " + UtilIxlevel.Current.GetFirstName(opponent.Username);
            }

            // Closes the page through the same handler the close button uses, passing no sender or
            // event args.
            CmdRight = new Command(ctx =>
            {
                parent.Close_Clicked(null, null);
            });

            CmdExpand = new Command(ctx =>
            {
            });

            CmdDebug = new Command(ctx =>
            {
                Propdate("Categories");
            });

            // The command parameter must be an int language id; a non-int parameter throws on the
            // cast.
            CmdSelectLanguage = new Command(ctx =>
            {
                Settings.Current.GameNewLanguageId = (int)ctx;

                // Categories are filtered by language, so ids with no category in the new language
                // are dropped before the summary and IsCreateEnabled are refreshed. If none
                // remain, the selection falls back to "0".
                CleanupCategoryIds();

                PropUpdate("Languages");
                PropUpdate("Difficulty");
                PropUpdate("GameType");
                PropUpdate("Categories");

                PropUpdate("CurrentLanguage");
                PropUpdate("CurrentDifficulty");
                PropUpdate("CurrentGameType");
                PropUpdate("CurrentCategories");

                PropUpdate("IsCreateEnabled");
            });

            CmdSelectDifficulty = new Command(ctx =>
            {
                Settings.Current.GameNewDifficultyId = (int)ctx;

                // Difficulty is raised before CurrentDifficulty. If the binding reads Difficulty
                // when notified, its getter can first reset GameNewDifficultyId to one valid for
                // the language.
                PropUpdate("Languages");
                PropUpdate("Difficulty");
                PropUpdate("GameType");
                PropUpdate("Categories");

                PropUpdate("CurrentLanguage");
                PropUpdate("CurrentDifficulty");
                PropUpdate("CurrentGameType");
                PropUpdate("CurrentCategories");

                PropUpdate("IsCreateEnabled");
            });

            CmdSelectGameType = new Command(ctx =>
            {
                Settings.Current.GameNewGameTypeId = (int)ctx;

                PropUpdate("Languages");
                PropUpdate("Difficulty");
                PropUpdate("GameType");
                PropUpdate("Categories");

                PropUpdate("CurrentLanguage");
                PropUpdate("CurrentDifficulty");
                PropUpdate("CurrentGameType");
                PropUpdate("CurrentCategories");

                PropUpdate("IsCreateEnabled");
            });

            // Toggles one category in the stored selection, capped at five. For example, with "0"
            // stored and id 4 picked, the list [0] becomes [0,4]; the filter drops 0, leaving "4".
            // Picking 7 with "3,7" stored removes it, leaving "3". A sixth id is ignored while
            // five are set. Picking -1, the "-" row, adds it only to have it filtered out again.
            CmdSelectCategory = new Command(ctx =>
            {
                try
                {
                    string catIds = "";
                    int id = (int)ctx;
                    // Id 0 is the random entry and replaces any manual selection outright.
                    if (id.Equals(0))
                    {
                        // everything!
                        catIds = "0";
                    }
                    else
                    {
                        string[] catIdsString = Settings.Current.GameNewCategoryIds.Split(',');
                        List<int> catIdsInt = new List<int>();

                        foreach (string catId in catIdsString)
                        {
                            catIdsInt.Add(int.Parse(catId));
                        }

                        if (catIdsInt.Contains(id))
                            catIdsInt.Remove(id);
                        else if (catIdsInt.Count < 5)
                            catIdsInt.Add(id);

                        // Only positive ids that exist for the current language survive, so stale
                        // or placeholder ids vanish from the stored string.
                        foreach (int catId in catIdsInt)
                            if (catId > 0
                                && Session.Current.Session.Categories.Find(c => c.CategoryId == catId && c.LanguageId == Settings.Current.GameNewLanguageId) != null)
                                catIds += catId.ToString() + ",";

                        if (catIds.EndsWith(","))
                            catIds = (catIds.Remove(catIds.Length - 1));

                        // An empty result is stored as "0", so the string never ends up empty and
                        // the random option is selected.
                        if (catIds.Equals(""))
                            catIds = "0";
                    }

                    Settings.Current.GameNewCategoryIds = catIds;

                }
                catch (Exception ex)
                {
                    Log.Current.Exception(ex);
                }

                PropUpdate("Languages");
                PropUpdate("Difficulty");
                PropUpdate("GameType");
                PropUpdate("Categories");

                PropUpdate("CurrentLanguage");
                PropUpdate("CurrentDifficulty");
                PropUpdate("CurrentGameType");
                PropUpdate("CurrentCategories");

                PropUpdate("IsCreateEnabled");
            });

            // Sends a GameCreate package built from the current settings. The reply is handled
            // asynchronously in GameCreateResponse, which also hides the spinner shown here.
            CmdCreateQuiz = new Command(async ctx =>
            {
                if (IsCommandBusy)
                    return;

                IsCommandBusy = true;
                await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.CreateQuiz"));

                // Category slots stay 0 unless exactly five ids are stored. For example, "0"
                // yields five zeros, which IsCreateEnabled accepts as the random choice.
                int c1 = 0, c2 = 0, c3 = 0, c4 = 0, c5 = 0;
                string[] catIdsString = Settings.Current.GameNewCategoryIds.Split(',');
                List<int> catIdsInt = new List<int>();
                // Empty pieces are skipped here, unlike in CmdSelectCategory.
                foreach (string catId in catIdsString)
                    if (!catId.Equals(""))
                        catIdsInt.Add(int.Parse(catId));

                if (catIdsInt.Count == 5)
                {
                    c1 = catIdsInt[0];
                    c2 = catIdsInt[1];
                    c3 = catIdsInt[2];
                    c4 = catIdsInt[3];
                    c5 = catIdsInt[4];
                }

                bssGameCreate gamecreate = null;
                if (opponent != null)
                    gamecreate = new bssGameCreate(Session.Current.User.UserId
                        , opponent.UserId, "", Settings.Current.GameNewLanguageId
                        , Settings.Current.GameNewDifficultyId
                        , c1, c2, c3, c4, c5
                        , Settings.Current.GameNewGameTypeId);
                else
                    gamecreate = new bssGameCreate(Session.Current.User.UserId
                        , 0, "", Settings.Current.GameNewLanguageId
                        , Settings.Current.GameNewDifficultyId
                        , c1, c2, c3, c4, c5
                        , Settings.Current.GameNewGameTypeId);

                bssCommandPackage p = new bssCommandPackage(Settings.Current.ProtocolVersion, "GameCreate", gamecreate);
                // IsCommandBusy is cleared once the send completes, not when the response arrives.
                await Socket.Current.SendPackageAsync(p);

                IsCommandBusy = false;
            });

            // Opens the friends page in picking mode. The GameCreate package is built only after a
            // friend is chosen and that page has been popped.
            CmdCreateQuizFriend = new Command(async ctx =>
            {
                FriendsPage friendsPage;

                // The event handler is synchronous, so it starts the async work and discards the
                // task; exceptions inside it are not observed here.
                void FriendPicked(bssFriend f)
                {
                    _ = FriendPickedDelegate(f);
                }

                async Task FriendPickedDelegate(bssFriend f)
                {
                    // Pops the friends page first, so the picker closes even when the pick is null
                    // and nothing is sent.
                    await parent.Navigation.PopAsync();

                    if (f != null)
                    {
                        int c1 = 0, c2 = 0, c3 = 0, c4 = 0, c5 = 0;
                        string[] catIdsString = Settings.Current.GameNewCategoryIds.Split(',');

                        List<int> catIdsInt = new List<int>();
                        foreach (string catId in catIdsString)
                            if (!catId.Equals(""))
                                catIdsInt.Add(int.Parse(catId));

                        if (catIdsInt.Count == 5)
                        {
                            c1 = catIdsInt[0];
                            c2 = catIdsInt[1];
                            c3 = catIdsInt[2];
                            c4 = catIdsInt[3];
                            c5 = catIdsInt[4];
                        }


                        await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.CreateQuiz"));
                        // The package is sent one second after the spinner appears. Returning
                        // false makes the timer fire only once. Settings are read when the timer
                        // fires, not when the friend is picked.
                        Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                        {
                            bssGameCreate gameCreate = new bssGameCreate(Session.Current.User.UserId,
                                f.UserId, "", Settings.Current.GameNewLanguageId,
                                Settings.Current.GameNewDifficultyId,
                                c1, c2, c3, c4, c5, Settings.Current.GameNewGameTypeId);
                            bssCommandPackage p = new bssCommandPackage(Settings.Current.ProtocolVersion, "GameCreate", gameCreate);
                            _ = Socket.Current.SendPackageAsync(p);

                            return false;
                        });
                    }
                }

                if (IsCommandBusy)
                    return;

                // The busy flag covers only pushing the friends page; it is cleared before any
                // friend is picked.
                IsCommandBusy = true;

                friendsPage = new FriendsPage(true);
                friendsPage.OnFriendPicked += FriendPicked;
                await parent.Navigation.PushAsync(friendsPage);

                IsCommandBusy = false;
            });

            // Challenges a user whose id arrives as the command parameter, in any type whose
            // ToString parses as a long.
            CmdChallengeOpponent = new Command(async ctx =>
            {
                if (IsCommandBusy)
                    return;

                IsCommandBusy = true;

                long id = 0;

                try
                {
                    id = Int64.Parse(ctx.ToString());
                }
                catch (Exception ex)
                {
                    Log.Current.Exception(ex);
                    IsCommandBusy = false;
                    return;
                }

                await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.CreateQuiz"));

                int c1 = 0, c2 = 0, c3 = 0, c4 = 0, c5 = 0;
                string[] catIdsString = Settings.Current.GameNewCategoryIds.Split(',');

                List<int> catIdsInt = new List<int>();
                foreach (string catId in catIdsString)
                    if (!catId.Equals(""))
                        catIdsInt.Add(int.Parse(catId));

                if (catIdsInt.Count == 5)
                {
                    c1 = catIdsInt[0];
                    c2 = catIdsInt[1];
                    c3 = catIdsInt[2];
                    c4 = catIdsInt[3];
                    c5 = catIdsInt[4];
                }
                
                bssGameCreate gameCreate = null;
                gameCreate = new bssGameCreate(Session.Current.User.UserId,
                    id, "", Settings.Current.GameNewLanguageId, 
                    Settings.Current.GameNewDifficultyId,
                    c1, c2, c3, c4, c5, Settings.Current.GameNewGameTypeId);

                bssCommandPackage p = new bssCommandPackage(Settings.Current.ProtocolVersion, "GameCreate", gameCreate);
                await Socket.Current.SendPackageAsync(p);

                IsCommandBusy = false;
            });
        }

        /// <summary>
        /// Rebuilds GameNewCategoryIds so it holds only positive ids that have a category in the
        /// current language, and "0" when none remain. For example, "4,9" becomes "4" when category
        /// 9 does not exist in the selected language. Empty pieces from splitting are skipped.
        /// </summary>
        void CleanupCategoryIds()
        {
            string catIds = "";
            string[] catIdsString = Settings.Current.GameNewCategoryIds.Split(',');
            List<int> catIdsInt = new List<int>();

            foreach (string catId in catIdsString)
            {
                if (!catId.Equals(""))
                {
                    catIdsInt.Add(int.Parse(catId));
                }
            }

            foreach (int id in catIdsInt)
            {
                if (id > 0
                    && Session.Current.Session.Categories.Find(c => c.CategoryId == id && c.LanguageId == Settings.Current.GameNewLanguageId) != null)
                    catIds += id.ToString() + ",";
            }

            if (catIds.EndsWith(","))
                catIds = (catIds.Remove(catIds.Length - 1));

            if (catIds.Equals(""))
                catIds = "0";

            Settings.Current.GameNewCategoryIds = catIds;
        }

        /// <summary>
        /// Cleanup runs first so IsCreateEnabled is evaluated against ids that are valid for the
        /// stored language.
        /// </summary>
        public override async Task OnAppearing()
        {
            await base.OnAppearing();


            CleanupCategoryIds();

            PropUpdate("IsCreateEnabled");

            Propdate("LastProfileOpponents");
            Propdate("Languages;flLanguages;CellWidth3");

            // A single delayed refresh of the cell width properties 25 ms after appearing;
            // returning false stops the timer after one run.
            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 25), () =>
            {
                Propdate("CellWidth2;CellWidth3;CellWidth4;CellWidth5");
                return false;
            });
        }

        /// <summary>
        /// Handles socket packages routed to this view model by command name. Only
        /// GameCreateResponse changes state; PingResponse is logged and everything else is logged
        /// as unhandled.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            switch (e.Command)
            {
                case "GameCreateResponse":
                    bssGame gameCreateResponse = JsonConvert.DeserializeObject<bssGame>(e.Json);
                    GameCreateResponse(gameCreateResponse);
                    break;

                case "PingResponse":
                    bssStringResponse pingResponse = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(pingResponse.Value, false);
                    break;

                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
                    break;
            }
        }


        /// <summary>
        /// Async void, so callers cannot await it. The try only covers scheduling the main-thread
        /// work; exceptions inside the lambda are not caught by it.
        /// </summary>
        private async void GameCreateResponse(bssGame game)
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The spinner is hidden before any check, so it also disappears for a null
                    // game or a GameId of -1, which shows no popup.
                    UIHideSpinner();

                    if (game == null)
                        return;

                    if (game.GameId != -1)
                    {
                        // Negative ids -2, -3, -5 and -9 each show their own alert from the listed
                        // keys instead of adding a game.
                        if (game.GameId == -2)
                            await UIPopupAlert("PageGameAddNoOpponentFoundTitle", "PageGameAddNoOpponentFoundMessage", "Okay");
                        else if (game.GameId == -3)
                            await UIPopupAlert("PageGameAddOlderVersion", "PageGameAddOlderVersionMessage", "Okay");
                        else if (game.GameId == -5)
                            await UIPopupAlert("!" + game.FinishedMessage.Split(new Char[]{'|'})[0], "!" + game.FinishedMessage.Split(new char[]{'|'})[1], "Okay");
                        else if (game.GameId == -9)
                            await UIPopupAlert("PageGameAddBlockedOpponentTitle", "PageGameAddBlockedOpponentMessage", "Okay");
                        else
                        {
                            // Only confirmed games are stored, at the front of
                            // Session.Current.Games. An existing entry with the same GameId is
                            // removed first, so the list keeps one entry per id.
                            if (game.isConfirmed)
                            {
                                if (Session.Current.Games.Find(g => g.GameId == game.GameId) == null)
                                {
                                    Log.Current.WriteLine("Adding new GameId : " + game.GameId);
                                    Session.Current.Games.Insert(0, game);
                                }
                                else
                                {
                                    Log.Current.WriteLine("For some reason, game already exists - lets first remove existing GameId : " + game.GameId);
                                    Session.Current.Games.Remove(Session.Current.Games.Find(g => g.GameId == game.GameId));
                                    Log.Current.WriteLine("Now - adding new GameId : " + game.GameId);
                                    Session.Current.Games.Insert(0, game);
                                }
                            }

                            // Every id not handled above ends with the invite popup and closes the
                            // page, whether or not the game was confirmed.
                            await UIPopupAlert("PageGameAddInviteSent", "PageGameAddInviteSentMessage", "Okay");
                            parent.Close_Clicked(null, null);
                        }

                    }
                });
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }
        }


        #region props

        public ICommand CmdSelectLanguage { private set; get; }
        public ICommand CmdSelectDifficulty { private set; get; }
        public ICommand CmdSelectGameType { private set; get; }
        public ICommand CmdSelectCategory { private set; get; }
        public ICommand CmdCreateQuiz { private set; get; }
        public ICommand CmdCreateQuizFriend { private set; get; }
        public ICommand CmdRight { private set; get; }
        public ICommand CmdExpand { private set; get; }
        public ICommand CmdChallengeOpponent { private set; get; }

        public ICommand CmdDebug { private set; get; }
        
        /// <summary>
        /// Reads Session.Current.Languages; a stored id with no match there throws on the property
        /// access.
        /// </summary>
        public string CurrentLanguage
        {
            get
            {
                return Session.Current.Languages.Find(l => l.LanguageId == Settings.Current.GameNewLanguageId).LanguageName;
            }
        }
        /// <summary>
        /// All session languages, not filtered, and ordered by LanguageId.
        /// </summary>
        public List<bssLanguageSimpleUI> Languages
        {
            get
            {
                List<bssLanguageSimple> langs = Session.Current.Session.Languages;
                List<bssLanguageSimpleUI> langsUI = new List<bssLanguageSimpleUI>();
                foreach (bssLanguageSimple s in langs)
                {
                    langsUI.Add(new bssLanguageSimpleUI(s));
                }

                langsUI = langsUI.OrderBy(x => x.LanguageId).ToList();

                return langsUI;
                
            }
        }

        /// <summary>
        /// Looks in Session.Current.Difficulties, while the Difficulty list is built from
        /// Session.Current.Session.Difficulties.
        /// </summary>
        public string CurrentDifficulty
        {
            get
            {
                return Session.Current.Difficulties.Find(d => d.DifficultyId == Settings.Current.GameNewDifficultyId).DifficultyName;
            }
        }
        /// <summary>
        /// The getter has a side effect. If the stored difficulty is not among the current
        /// language's difficulties, it writes the first one found back to Settings before sorting
        /// by PointsStart. An empty list makes diffsUI[0] throw.
        /// </summary>
        public List<bssDifficultySimpleUI> Difficulty
        {
            get
            {
                List<bssDifficultySimple> diffs = Session.Current.Session.Difficulties.FindAll(c => c.LanguageId == Settings.Current.GameNewLanguageId);
                List<bssDifficultySimpleUI> diffsUI = new List<bssDifficultySimpleUI>();
                foreach (bssDifficultySimple s in diffs)
                {
                    diffsUI.Add(new bssDifficultySimpleUI(s));
                }

                if (diffsUI.Find(d => d.DifficultyId == Settings.Current.GameNewDifficultyId) == null)
                    Settings.Current.GameNewDifficultyId = diffsUI[0].DifficultyId;

                diffsUI = diffsUI.OrderBy(x => x.PointsStart).ToList();

                return diffsUI;
                
            }
        }

        public string CurrentGameType
        {
            get
            {
                // Builds a translation key by prefixing the game type's Name with "GameType".
                return ("GameType" + Session.Current.GameTypes.Find(g => g.GameTypeId == Settings.Current.GameNewGameTypeId).Name).Translate();
            }
        }
        /// <summary>
        /// All session game types, ordered by GameTypeId.
        /// </summary>
        public List<bssGameTypeUI> GameType
        {
            get
            {
                List<bssGameType> gameType = Session.Current.Session.GameTypes;
                List<bssGameTypeUI> gameTypeUI = new List<bssGameTypeUI>();
                foreach (bssGameType s in gameType)
                {
                    gameTypeUI.Add(new bssGameTypeUI(s));
                }

                gameTypeUI = gameTypeUI.OrderBy(x => x.GameTypeId).ToList();

                return gameTypeUI;
                
            }
        }

        /// <summary>
        /// Builds the readable summary of the category selection, wrapping lines once the running
        /// name length passes 25 characters. For example, names of lengths 7 and 9 are joined as
        /// "A, B, "; a third name of length 10 brings the total to 26. The trailing space is then
        /// removed and the name goes on a new line, with the count reset to 10. The final trailing
        /// ", " is trimmed at the end.
        /// </summary>
        public string CurrentCategories
        {
            get
            {
                string categories = "";

                try
                {
                    string ids = Settings.Current.GameNewCategoryIds;

                    // "0" short-circuits to the random label without parsing any ids.
                    if (ids.Equals("0"))
                    {
                        // stop reading ids, just show (5 random)!
                        categories = "GameChallenge5Random".Translate();
                    }
                    else
                    {
                        string[] catIdsString = ids.Split(',');
                        List<int> catIds = new List<int>();
                        foreach (string catId in catIdsString)
                        {
                            catIds.Add(int.Parse(catId));
                        }

                        int lineLength = 0;

                        foreach (int id in catIds)
                        {
                            if (id > 0
                                && Session.Current.Session.Categories.Find(c => c.CategoryId == id && c.LanguageId == Settings.Current.GameNewLanguageId) != null)
                            {
                                lineLength += Session.Current.Session.Categories.Find(c => c.CategoryId == id && c.LanguageId == Settings.Current.GameNewLanguageId).CategoryName.Length;

                                // The first name never wraps, because categories must already hold
                                // text.
                                if (lineLength > 25 && categories.Length > 0)
                                {
                                    categories = categories.Remove(categories.Length - 1);
                                    categories += Environment.NewLine + Session.Current.Session.Categories.Find(c => c.CategoryId == id && c.LanguageId == Settings.Current.GameNewLanguageId).CategoryName + ", ";
                                    lineLength = Session.Current.Session.Categories.Find(c => c.CategoryId == id && c.LanguageId == Settings.Current.GameNewLanguageId).CategoryName.Length;
                                }
                                else
                                {
                                    categories += Session.Current.Session.Categories.Find(c => c.CategoryId == id && c.LanguageId == Settings.Current.GameNewLanguageId).CategoryName + ", ";
                                }
                            }
                        }

                        if (categories.EndsWith(", "))
                        {
                            categories = categories.Remove(categories.Length - 2);
                        }
                        else if (categories.EndsWith(", " + Environment.NewLine))
                        {
                            categories = categories.Remove(categories.LastIndexOf(","));
                        }
                    }

                }
                catch (Exception ex)
                {
                    Log.Current.Exception(ex);
                }

                return categories;

            }
        }
        /// <summary>
        /// Categories for the current language sorted by name. Then "-" (id -1) and the random
        /// entry (id 0) are inserted at the front, so the random entry ends up first and "-"
        /// second.
        /// </summary>
        public List<bssCategorySimpleUI> Categories
        {
            get
            {
                List<bssCategorySimple> cats = Session.Current.Session.Categories.FindAll(c => c.LanguageId == Settings.Current.GameNewLanguageId);
                List<bssCategorySimpleUI> catsUI = new List<bssCategorySimpleUI>();
                foreach (bssCategorySimple s in cats)
                {
                    catsUI.Add(new bssCategorySimpleUI(s));
                }

                catsUI = catsUI.OrderBy(x => x.CategoryName).ToList();


                catsUI.Insert(0, new bssCategorySimpleUI(new bssCategorySimple() { CategoryId = -1, CategoryName = "-" }));

                catsUI.Insert(0, new bssCategorySimpleUI(new bssCategorySimple() { CategoryId = 0, CategoryName = "GameChallengeIxlevel5ChoosesRandom".Translate() }));

                return catsUI;
            }
        }

        /// <summary>
        /// True for exactly five ids or the single id 0; for example, "1,2" is false and "0" is
        /// true.
        /// </summary>
        public bool IsCreateEnabled
        {
            get
            {
                string[] catIdsString = Settings.Current.GameNewCategoryIds.Split(',');
                List<int> catIdsInt = new List<int>();
                foreach (string catId in catIdsString)
                    if (!catId.Equals(""))
                        catIdsInt.Add(int.Parse(catId));

                if (catIdsInt.Count == 5)
                    return true;

                if (catIdsInt.Count == 1 && catIdsInt[0] == 0 )
                    return true;

                return false;

            }
        }

        /// <summary>
        /// The four expansion flags read device preferences with false as the default; nothing in
        /// this class writes them.
        /// </summary>
        public bool IsExpandedLanguage
        {
            get
            {
                return Preferences.Get("IsExpandedLanguage", false);
            }
        }

        public bool IsExpandedDifficulty
        {
            get
            {
                return Preferences.Get("IsExpandedDifficulty", false);
            }
        }

        public bool IsExpandedGameType
        {
            get
            {
                return Preferences.Get("IsExpandedGameType", false);
            }
        }

        public bool IsExpandedCategories
        {
            get
            {
                return Preferences.Get("IsExpandedCategories", false);
            }
        }


        /// <summary>
        /// returns the last game opponents of this user
        /// time frame 3 months
        /// max. players 10
        /// </summary>
        public List<LastOpponentItem> LastProfileOpponents
        {
            // Counts games per opponent from Session.Current.Games, newest first. The loop stops
            // at the first game older than three months, since every later game in that order is
            // older too. Games without a positive OpponentId are skipped.
            get
            {
                Log.Current.WriteLine("Generating list of opponents from visible games!");

                List<LastOpponentItem> opponents = new List<LastOpponentItem>();
                DateTime dtLeastDay = DateTime.Now.AddMonths(-3);
                int maxOpponents = 10;

                try
                {
                    foreach (bssGame g in Session.Current.Games.OrderByDescending(x => x.Created))
                    {
                        if (g.Created < dtLeastDay)
                        {
                            break;
                        }

                        if (g.OpponentId > 0)
                        {
                            if (opponents.Find(f => f.Friend.UserId == g.OpponentId) == null)
                            {
                                // The first game seen for an opponent creates the entry from that
                                // game's name and photo; later games only increment Games.
                                bssFriend newFriend = new bssFriend()
                                {
                                    UserId = g.OpponentId,
                                    Name = g.OpponentName,
                                    Photo = g.OpponentPhoto
                                };

                                opponents.Add(new LastOpponentItem() { Friend = newFriend });
                            }
                            else
                            {
                                opponents.Find(f => f.Friend.UserId == g.OpponentId).Games++;
                            }
                        }
                    }

                    // Most frequent opponents come first, and the list is cut to ten. For example,
                    // twelve opponents leave the top ten and drop two.
                    opponents = opponents.OrderByDescending(g => g.Games).ToList();
                    if (opponents.Count > maxOpponents)
                    {
                        opponents.RemoveRange(maxOpponents, (opponents.Count - maxOpponents));
                    }

                }
                catch (Exception ex)
                {
                    Log.Current.Exception(ex);
                }

                return opponents;
            }
        }

        #endregion

    }
}

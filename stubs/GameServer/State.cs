// Stand-in for the game's server: its state, kept in memory (users, sessions, friends, blocks, games, chats,
// tournaments, tickets, devices), and its data file gamedata.json (languages, difficulties, game types,
// categories and their questions, achievements, help text, tournaments and the results of ended ones).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxlevelShared;
using Newtonsoft.Json;

namespace GameServer
{
	public partial class Server
	{
		class GameData
		{
			public List<bssLanguageSimple> Languages;
			public List<bssDifficultySimple> Difficulties;
			public List<bssGameType> GameTypes;
			public int QuestionsPerCategory;
			public List<DataCategory> Categories;
			public List<DataAchievement> Achievements;
			public Dictionary<int, string> Help;
			public int StartTokens;
			public int BlockedUsersMax;
			public int BlockedUsersMaxVIP;
			public List<DataTournament> Tournaments;
		}

		class DataCategory
		{
			public int CategoryId;
			public int LanguageId;
			public string CategoryName;
			public List<bssQuestionClient> Questions;
		}

		/// <summary>Given to a user who has played at least Games games and won at least Wins.</summary>
		class DataAchievement : bssAchievement
		{
			public int Games;
			public int Wins;
		}

		class DataTournament
		{
			public string Name;
			public string Description;
			public int StartDays;
			public int EndDays;
			public int EntryTokens;
			public int PriceTokens;
			public int PlayersMax;
			public int LanguageId;
			public int QuestionCount;
			/// <summary>The results of a tournament that has ended (its players are no users here).</summary>
			public List<bssTournementPlayer> Players = new List<bssTournementPlayer>();
		}

		GameData data;
		readonly Random random = new Random();
		readonly List<bssUser> users = new List<bssUser>();
		readonly Dictionary<long, int> userLanguage = new Dictionary<long, int>();
		readonly Dictionary<long, int> userLogins = new Dictionary<long, int>();
		readonly List<bssUserFriend> friends = new List<bssUserFriend>();
		readonly List<bssUserBlocked> blocked = new List<bssUserBlocked>();
		readonly List<bssGame> games = new List<bssGame>();
		readonly Dictionary<long, bssChat> chats = new Dictionary<long, bssChat>();
		readonly List<bssTournement> tournaments = new List<bssTournement>();
		readonly List<bssToken> tokenLog = new List<bssToken>();
		readonly List<bssSupport> tickets = new List<bssSupport>();
		readonly List<bssRegisterDevice> devices = new List<bssRegisterDevice>();
		long nextUserId = 1, nextGameId = 1, nextMessageId = 1;
		int nextSessionId = 1;

		/// <summary>The support tickets the clients sent, newest last.</summary>
		public IReadOnlyList<bssSupport> Tickets => tickets;
		/// <summary>While set, support tickets are refused (Result false) and not kept.</summary>
		public bool RefuseTickets;
		/// <summary>The devices the clients registered for push.</summary>
		public IReadOnlyList<bssRegisterDevice> Devices => devices;

		void LoadQuestions()
		{
			data = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamedata.json")));
			int id = 1;
			foreach (var dt in data.Tournaments)
			{
				var t = new bssTournement
				{
					TournementId = id++,
					Name = dt.Name,
					Description = dt.Description,
					StartDate = DateTime.Now.Date.AddDays(dt.StartDays),
					EndDate = DateTime.Now.Date.AddDays(dt.EndDays),
					EntryTokens = dt.EntryTokens,
					PriceTokens = dt.PriceTokens,
					PlayersMax = dt.PlayersMax,
					QuestionCount = dt.QuestionCount
				};
				int position = 1;
				foreach (var (q, category) in PickQuestions(dt.LanguageId, dt.QuestionCount))
				{
					t.TournementQuestions.Add(new bssTournementQuestion
					{
						QuestionId = q.QuestionId,
						Position = position,
						CategoryName = category.CategoryName,
						Point = 100 * position,
						Question = q.Question,
						Answer1 = q.Answer1,
						Answer2 = q.Answer2,
						Answer3 = q.Answer3,
						Answer4 = q.Answer4,
						CorrectAnswer = q.CorrectAnswer
					});
					position++;
				}
				foreach (var p in dt.Players)
				{
					p.TournementId = t.TournementId;
					t.PlayerIds.Add(p.UserId);
					t.TournementPlayers.Add(p);
				}
				t.StartPoint = t.TournementQuestions.FirstOrDefault()?.Point ?? 0;
				t.EndPoint = t.TournementQuestions.LastOrDefault()?.Point ?? 0;
				tournaments.Add(t);
			}
		}

		/// <summary>count questions of the language, taken in turn from its categories in random order.</summary>
		List<(bssQuestionClient, DataCategory)> PickQuestions(int languageId, int count)
		{
			var pool = data.Categories.Where(c => c.LanguageId == languageId)
				.SelectMany(c => c.Questions.Select(q => (q, c))).OrderBy(x => random.Next()).ToList();
			return pool.Take(count).ToList();
		}

		bssUser User(long userId)
		{
			return users.Find(u => u.UserId == userId);
		}

		static string DisplayName(bssUser u)
		{
			return u.Name != "" ? u.Name : u.Username;
		}

		bssFriend ToFriend(bssUser u)
		{
			var f = u.ToFriend();
			f.LanguageId = userLanguage.TryGetValue(u.UserId, out var lang) ? lang : 0;
			return f;
		}

		bool IsFriend(long userId, long friendId)
		{
			return friends.Exists(f => f.UserId == userId && f.FriendId == friendId);
		}

		bool IsBlocked(long userId, long blockedId)
		{
			return blocked.Exists(b => b.UserId == userId && b.BlockedId == blockedId);
		}

		bssUserSession NewSession(bssUser user)
		{
			user.BlockedUsersMax = user.IsVIP ? data.BlockedUsersMaxVIP : data.BlockedUsersMax;
			return new bssUserSession
			{
				SessionId = nextSessionId++,
				ImageServerUrl = ImageServerUrl,
				User = user,
				Languages = data.Languages,
				Difficulties = data.Difficulties,
				GameTypes = data.GameTypes,
				Achievements = data.Achievements.Cast<bssAchievement>().ToList(),
				Categories = data.Categories.Select(c => new bssCategorySimple(c.CategoryId, c.CategoryName, c.LanguageId, true,
					c.Questions.Count, c.Questions.Count, c.Questions.Select(q => q.QuestionId).ToList())).ToList()
			};
		}

		/// <summary>The game as the user sees it: the other player as opponent and the user's unread chat lines.</summary>
		bssGame GameFor(bssGame g, long userId)
		{
			var view = JsonConvert.DeserializeObject<bssGame>(JsonConvert.SerializeObject(g));
			bool first = g.UserId1 == userId;
			view.OpponentId = first ? g.UserId2 : g.UserId1;
			view.OpponentName = first ? g.UserName2 : g.UserName1;
			view.OpponentPhoto = first ? g.UserPhoto2 : g.UserPhoto1;
			view.ChatUnread = chats[g.GameId].Messages.Count(m => m.UserId != userId && !m.OpponentRead);
			return view;
		}

		bool IsHiddenBy(bssGame g, long userId)
		{
			var chat = chats[g.GameId];
			return g.UserId1 == userId ? chat.UserId1Hidden : chat.UserId2Hidden;
		}

		/// <summary>Finished games of the user: (played, won).</summary>
		(int, int) GameCounts(long userId, Func<bssGame, bool> filter = null)
		{
			var played = games.Where(g => g.isGameFinished && (g.UserId1 == userId || g.UserId2 == userId) && (filter == null || filter(g))).ToList();
			return (played.Count, played.Count(g => g.FlagWinnerUserId == userId));
		}

		/// <summary>Stamina: points scored per finished game, plus 10 for each win.</summary>
		double Stamina(long userId, Func<bssGame, bool> filter = null)
		{
			var played = games.Where(g => g.isGameFinished && (g.UserId1 == userId || g.UserId2 == userId) && (filter == null || filter(g))).ToList();
			if (played.Count == 0)
				return 0;
			double points = played.Sum(g => g.UserId1 == userId ? g.UserPoints1 : g.UserPoints2);
			return Math.Round(points / played.Count + 10.0 * played.Count(g => g.FlagWinnerUserId == userId), 2);
		}
	}
}

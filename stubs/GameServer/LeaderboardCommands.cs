// Stand-in for the game's server: the leaderboards (LeaderboardFriends, LeaderboardWeek, LeaderboardGlobal), ranked
// from the finished games: the user and friends; players of the last seven days; every player.
// Each answers { Items: [bssLeaderboardItem] } in rank order.
using System;
using System.Collections.Generic;
using System.Linq;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		void AddLeaderboardCommands()
		{
			On("LeaderboardFriends", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				var who = users.Where(u => u.UserId == r.UserId || IsFriend(r.UserId, u.UserId));
				Send(c, "LeaderboardFriendsResponse", new { Items = Ranking(who, null) });
			});

			On("LeaderboardWeek", (c, json) =>
			{
				Func<bssGame, bool> week = g => g.LastPlayed > DateTime.Now.AddDays(-7);
				Send(c, "LeaderboardWeekResponse", new { Items = Ranking(users, week).Where(x => x.Games > 0).ToList() });
			});

			On("LeaderboardGlobal", (c, json) =>
			{
				Send(c, "LeaderboardGlobalResponse", new { Items = Ranking(users, null).Where(x => x.Games > 0).ToList() });
			});
		}

		/// <summary>The users by stamina, then wins, counting the finished games the filter lets through.</summary>
		List<bssLeaderboardItem> Ranking(IEnumerable<bssUser> who, Func<bssGame, bool> filter)
		{
			return who.Select(u =>
			{
				var (played, won) = GameCounts(u.UserId, filter);
				return new bssLeaderboardItem
				{
					UserId = u.UserId,
					Username = DisplayName(u),
					Photo = u.Photo,
					IsUserPlus = u.IsVIP,
					Stamina = Stamina(u.UserId, filter),
					Games = played,
					GamesWon = won
				};
			}).OrderByDescending(x => x.Stamina).ThenByDescending(x => x.GamesWon).ToList();
		}
	}
}

// Stand-in for the game's server: friends, search, profiles and blocks (FriendsGetList, FriendSearchFree, FriendAdd,
// FriendRemove, UserStats, UserBlockedAdd, UserBlockedRemove, UserBlockedGetList). A friend list is the user's own:
// FriendAdd puts the other user on it, not the other way round.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		void AddFriendCommands()
		{
			On("FriendsGetList", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				Send(c, "FriendsGetListResponse", new bssFriendsCollection
				{
					Friends = friends.Where(f => f.UserId == r.UserId).Select(f => User(f.FriendId)).Where(u => u != null).Select(ToFriend).ToList()
				});
			});

			// SearchText "[AppLanguageId:n]text": the other users of language n whose user name or name holds the text
			On("FriendSearchFree", (c, json) =>
			{
				var s = Read<bssFriendSearch>(json);
				var m = Regex.Match(s.SearchText, @"^\[AppLanguageId:(\d+)\](.*)$");
				int language = m.Success ? int.Parse(m.Groups[1].Value) : 0;
				string text = m.Success ? m.Groups[2].Value : s.SearchText;
				Send(c, "FriendSearchFreeResponse", new bssFriendsCollection
				{
					Friends = users.Where(u => u.UserId != s.UserId && (language == 0 || userLanguage[u.UserId] == language)
						&& (u.Username.Contains(text, StringComparison.OrdinalIgnoreCase) || u.Name.Contains(text, StringComparison.OrdinalIgnoreCase)))
						.Select(ToFriend).ToList()
				});
			});

			// the friend's bssFriend, or UserId -1 (no such user, oneself, or a block between the two)
			On("FriendAdd", (c, json) =>
			{
				var a = Read<bssFriendAdd>(json);
				var friend = User(a.FriendUserId);
				if (friend == null || a.FriendUserId == a.UserId || IsBlocked(a.UserId, a.FriendUserId) || IsBlocked(a.FriendUserId, a.UserId))
				{
					Send(c, "FriendAddResponse", new bssFriend { UserId = -1 });
					return;
				}
				if (!IsFriend(a.UserId, a.FriendUserId))
					friends.Add(new bssUserFriend(a.UserId, a.FriendUserId, "Ixlevel", "", friend.IsVIP));
				Send(c, "FriendAddResponse", ToFriend(friend));
			});

			On("FriendRemove", (c, json) =>
			{
				var a = Read<bssFriendAdd>(json);
				bool removed = friends.RemoveAll(f => f.UserId == a.UserId && f.FriendId == a.FriendUserId) > 0;
				Send(c, "FriendRemoveResponse", new bssBooleanResponse { Result = removed, Value = a.FriendUserId });
			});

			// null for an unknown user
			On("UserStats", (c, json) =>
			{
				var r = Read<bssUserStatsRequest>(json);
				var f = User(r.FriendId);
				if (f == null)
				{
					Send(c, "UserStatsResponse", null);
					return;
				}
				var (played, won) = GameCounts(f.UserId);
				var duo = games.Where(g => g.isGameFinished && (g.UserId1 == r.UserId && g.UserId2 == f.UserId || g.UserId2 == r.UserId && g.UserId1 == f.UserId)).ToList();
				int rank = Ranking(users, null).FindIndex(x => x.UserId == f.UserId) + 1;
				Send(c, "UserStatsResponse", new bssUserStats
				{
					UserId = f.UserId,
					FriendInformation = ToFriend(f),
					IsFriend = IsFriend(r.UserId, f.UserId),
					IsBlockedByMe = IsBlocked(r.UserId, f.UserId),
					IsBlockedByThem = IsBlocked(f.UserId, r.UserId),
					Games = played,
					GamesWon = won,
					DuoGamesTotal = duo.Count,
					DuoGamesWonByMe = duo.Count(g => g.FlagWinnerUserId == r.UserId),
					DuoGamesTied = duo.Count(g => g.FlagWinnerUserId == 0),
					DuoGamesWonByThem = duo.Count(g => g.FlagWinnerUserId == f.UserId),
					Stamina = Stamina(f.UserId),
					RankGlobal = played > 0 ? rank : 0,
					LastLogin = f.LastLogin,
					Logins = userLogins.TryGetValue(f.UserId, out var n) ? n : 0,
					Achievements = data.Achievements.Where(x => played >= x.Games && won >= x.Wins).Cast<bssAchievement>().ToList()
				});
			});

			// past BlockedUsersMax: Reason "blocked-max-message;count;max;isVIP;max for VIP"
			On("UserBlockedAdd", (c, json) =>
			{
				var b = Read<bssUserBlockedAdd>(json);
				var me = User(b.UserId);
				int count = blocked.Count(x => x.UserId == b.UserId);
				int max = me.IsVIP ? data.BlockedUsersMaxVIP : data.BlockedUsersMax;
				if (!IsBlocked(b.UserId, b.BlockedId) && count >= max)
				{
					Send(c, "UserBlockedAddResponse", new bssBooleanResponse { Reason = "blocked-max-message;" + count + ";" + max + ";" + (me.IsVIP ? 1 : 0) + ";" + data.BlockedUsersMaxVIP });
					return;
				}
				if (!IsBlocked(b.UserId, b.BlockedId))
					blocked.Add(new bssUserBlocked(b.UserId, b.BlockedId, b.Reason));
				Send(c, "UserBlockedAddResponse", new bssBooleanResponse { Result = true, Value = b.BlockedId });
			});

			On("UserBlockedRemove", (c, json) =>
			{
				var b = Read<bssUserBlockedRemove>(json);
				bool removed = blocked.RemoveAll(x => x.UserId == b.UserId && x.BlockedId == b.BlockedId) > 0;
				Send(c, "UserBlockedRemoveResponse", new bssBooleanResponse { Result = removed, Value = b.BlockedId });
			});

			On("UserBlockedGetList", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				Send(c, "UserBlockedGetListResponse", new bssUserBlockedCollection
				{
					UserBlocked = blocked.Where(b => b.UserId == r.UserId).Select(b => User(b.BlockedId)).Where(u => u != null).Select(ToFriend).ToList()
				});
			});
		}
	}
}

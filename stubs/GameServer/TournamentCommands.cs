// Stand-in for the game's server: tournaments (GetTournements, TournementJoin, TournementCancel, TournementUpdate).
// Joining and cancelling are pushed to every connected user, the user too (each client keeps the players of the
// tournaments it has loaded from them), as TournementPlayerAdd and TournementPlayerRemove; each answer to the other
// players as TournementPlayerUpdate (bssTournementPlayerUpdate). The entry fee and refund are the client's own TokenAdd.
using System;
using System.Collections.Generic;
using System.Linq;
using IxlevelShared;
using Newtonsoft.Json;

namespace GameServer
{
	public partial class Server
	{
		void AddTournamentCommands()
		{
			On("GetTournements", (c, json) =>
			{
				var r = Read<bssTournementRequest>(json);
				Send(c, "GetTournementsResponse", new bssTournementResponse { IsSuccess = true, Tournements = tournaments.Select(t => TournamentFor(t, r.UserId)).ToList() });
			});

			// joins a running tournament or reserves a place in an upcoming one
			On("TournementJoin", (c, json) =>
			{
				var r = Read<bssTournementRequest>(json);
				var t = tournaments.Find(x => x.TournementId == r.TournementId);
				var user = User(r.UserId);
				string refusal = t == null || user == null ? "Unknown tournament"
					: t.EndDate < DateTime.Now ? "The tournament has ended"
					: !t.PlayerIds.Contains(r.UserId) && t.PlayerIds.Count >= t.PlayersMax ? "The tournament is full" : null;
				if (refusal != null)
				{
					Send(c, "TournementJoinResponse", new bssTournementResponse { Reason = refusal });
					return;
				}
				if (!t.PlayerIds.Contains(r.UserId))
				{
					var player = new bssTournementPlayer { TournementId = t.TournementId, UserId = user.UserId, Name = DisplayName(user), Photo = user.Photo, Created = DateTime.Now };
					t.PlayerIds.Add(user.UserId);
					t.TournementPlayers.Add(player);
					PushPlayers(t, user.UserId, "TournementPlayerAdd", player, true);
				}
				Send(c, "TournementJoinResponse", new bssTournementResponse { IsSuccess = true, Tournements = { TournamentFor(t, r.UserId) } });
			});

			// gives up a place before the tournament starts
			On("TournementCancel", (c, json) =>
			{
				var r = Read<bssTournementRequest>(json);
				var t = tournaments.Find(x => x.TournementId == r.TournementId);
				string refusal = t == null || !t.PlayerIds.Contains(r.UserId) ? "You are not in this tournament"
					: t.StartDate <= DateTime.Now ? "The tournament has started" : null;
				if (refusal != null)
				{
					Send(c, "TournementCancelResponse", new bssTournementResponse { Reason = refusal });
					return;
				}
				var player = t.TournementPlayers.Find(p => p.UserId == r.UserId);
				t.PlayerIds.Remove(r.UserId);
				t.TournementPlayers.Remove(player);
				PushPlayers(t, r.UserId, "TournementPlayerRemove", player, true);
				Send(c, "TournementCancelResponse", new bssTournementResponse { IsSuccess = true, Tournements = { TournamentFor(t, r.UserId) } });
			});

			On("TournementUpdate", (c, json) =>
			{
				var u = Read<bssTournementUpdate>(json);
				var t = tournaments.Find(x => x.TournementId == u.TournementId);
				var player = t?.TournementPlayers.Find(p => p.UserId == u.UserId);
				if (player != null)
				{
					player.ScoreTotal = u.ScoreTotal;
					player.MillisecondsTotal = u.MillisecondsTotal;
					player.TournementPosition = u.TournementPosition;
					if (u.TournementAnswer != null)
						player.Answers.Add(u.TournementAnswer);
					PushPlayers(t, u.UserId, "TournementPlayerUpdate", player);
				}
				Send(c, "TournementUpdateResponse", new bssBooleanResponse { Result = player != null, Value = player?.ScoreTotal ?? 0 });
			});
		}

		/// <summary>The tournament as the user sees it: Me is the user's own player entry; once ended, the winner has the pool.</summary>
		bssTournement TournamentFor(bssTournement t, long userId)
		{
			var view = JsonConvert.DeserializeObject<bssTournement>(JsonConvert.SerializeObject(t));
			view.Me = view.TournementPlayers.Find(p => p.UserId == userId) ?? new bssTournementPlayer { TournementId = t.TournementId, UserId = userId };
			if (t.EndDate < DateTime.Now && view.TournementPlayers.Count > 0)
				view.GetToplist(1, false, 0)[0].WinningTokens = view.GetTotalTokens();
			return view;
		}

		/// <summary>A player's update goes to the other players; a player joining or leaving (toEveryone) to every connected user, whose loaded tournaments follow it.</summary>
		void PushPlayers(bssTournement t, long userId, string command, bssTournementPlayer player, bool toEveryone = false)
		{
			List<long> users;
			lock (clients) users = toEveryone ? clients.Select(c => c.UserId).Where(id => id > 0).Distinct().ToList() : t.PlayerIds.Where(id => id != userId).ToList();
			foreach (long other in users)
				Push(other, command, new bssTournementPlayerUpdate { TournementId = t.TournementId, UserId = userId, TournementPlayer = player });
		}
	}
}

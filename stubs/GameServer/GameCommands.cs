// Stand-in for the game's server: the game commands (GamesGetList, GameCreate, GameAnswer, GameHide, GameGiveUp).
// Players take turns answering a question of the board; a right answer takes the question and scores its Point, a
// wrong one is a strike and leaves the question open; when every question is taken the one with more points wins
// (FlagWinnerUserId 0: a tie).
// A changed game is pushed to the other player as "GameUpdate" (bssGame as that player sees it).
using System;
using System.Linq;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>What the client sends with "GameAnswer": Answer is 1..4, 0 when the time ran out.</summary>
		class GameAnswer
		{
			public long UserId;
			public long GameId;
			public int QuestionId;
			public int Answer;
			public bool LifelineWasUsed;
		}

		void AddGameCommands()
		{
			On("GamesGetList", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				Send(c, "GamesGetListResponse", games.Where(g => (g.UserId1 == r.UserId || g.UserId2 == r.UserId) && !IsHiddenBy(g, r.UserId))
					.Select(g => GameFor(g, r.UserId)).ToList());
			});

			// GameId -1: no questions in that language, -2: no opponent found, -9: a block between the two
			On("GameCreate", (c, json) =>
			{
				var r = Read<bssGameCreate>(json);
				var me = User(r.UserId);
				var opponent = r.OpponentId > 0 ? User(r.OpponentId)
					: users.Where(u => u.UserId != r.UserId && !IsBlocked(u.UserId, r.UserId) && !IsBlocked(r.UserId, u.UserId)).OrderBy(u => random.Next()).FirstOrDefault();
				var asked = new[] { r.CategoryId1, r.CategoryId2, r.CategoryId3, r.CategoryId4, r.CategoryId5 }.Where(id => id > 0).ToList();
				var categories = data.Categories.Where(x => x.LanguageId == r.LanguageId && (asked.Count == 0 || asked.Contains(x.CategoryId)))
					.OrderBy(x => random.Next()).Take(5).ToList();
				if (opponent == null || opponent.UserId == r.UserId)
				{
					Send(c, "GameCreateResponse", new bssGame { GameId = -2 });
					return;
				}
				if (IsBlocked(r.UserId, opponent.UserId) || IsBlocked(opponent.UserId, r.UserId))
				{
					Send(c, "GameCreateResponse", new bssGame { GameId = -9 });
					return;
				}
				if (categories.Count == 0)
				{
					Send(c, "GameCreateResponse", new bssGame { GameId = -1 });
					return;
				}
				var difficulty = data.Difficulties.Find(d => d.DifficultyId == r.DifficultyId) ?? data.Difficulties.Find(d => d.LanguageId == r.LanguageId);
				int n = data.QuestionsPerCategory;
				var g = new bssGame
				{
					GameId = nextGameId++,
					GameTypeId = r.GameTypeId,
					UserId1 = me.UserId,
					UserName1 = DisplayName(me),
					UserPhoto1 = me.Photo,
					IsUser1Plus = me.IsVIP,
					UserId2 = opponent.UserId,
					UserName2 = DisplayName(opponent),
					UserPhoto2 = opponent.Photo,
					IsUser2Plus = opponent.IsVIP,
					CurrentUserId = me.UserId,
					isConfirmed = true,
					Created = DateTime.Now,
					LastPlayed = DateTime.Now
				};
				foreach (var category in categories)
					g.Categories.Add(new bssCategoryQuestions(category.CategoryId, category.CategoryName)
					{
						Questions = category.Questions.OrderBy(x => random.Next()).Take(n).Select((q, i) => new bssGameQuestion
						{
							QuestionId = q.QuestionId,
							Point = difficulty.PointsStart + (n > 1 ? i * (difficulty.PointsEnd - difficulty.PointsStart) / (n - 1) : 0),
							Question = q
						}).ToList()
					});
				games.Add(g);
				chats[g.GameId] = new bssChat { GameId = g.GameId };
				Send(c, "GameCreateResponse", GameFor(g, me.UserId));
				Push(opponent.UserId, "GameUpdate", GameFor(g, opponent.UserId));
			});

			// answered out of turn, a taken question or after the end: the game comes back unchanged
			On("GameAnswer", (c, json) =>
			{
				var a = Read<GameAnswer>(json);
				var g = games.Find(x => x.GameId == a.GameId);
				var q = g?.Categories.SelectMany(x => x.Questions).FirstOrDefault(x => x.QuestionId == a.QuestionId);
				if (q != null && !g.isGameFinished && g.CurrentUserId == a.UserId && q.AnsweredUserId == 0)
				{
					bool first = g.UserId1 == a.UserId;
					if (a.Answer == q.Question.CorrectAnswer)
					{
						q.AnsweredUserId = a.UserId;
						q.AnsweredCorrect = true;
						q.LifelineWasUsed = a.LifelineWasUsed;
					}
					if (q.AnsweredCorrect && first) g.UserPoints1 += q.Point;
					if (q.AnsweredCorrect && !first) g.UserPoints2 += q.Point;
					if (!q.AnsweredCorrect && first) g.StrikesUser1++;
					if (!q.AnsweredCorrect && !first) g.StrikesUser2++;
					g.CurrentUserId = first ? g.UserId2 : g.UserId1;
					g.LastPlayed = DateTime.Now;
					if (g.Categories.All(x => x.Questions.All(y => y.AnsweredCorrect)))
						Finish(g, g.UserPoints1 > g.UserPoints2 ? g.UserId1 : g.UserPoints2 > g.UserPoints1 ? g.UserId2 : 0);
					Push(first ? g.UserId2 : g.UserId1, "GameUpdate", GameFor(g, first ? g.UserId2 : g.UserId1));
				}
				if (g != null)
					Send(c, "GameAnswerResponse", GameFor(g, a.UserId));
			});

			// bssUserRequest(UserId, GameId): the game leaves the user's list (and its chat says so)
			On("GameHide", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				var g = games.Find(x => x.GameId == r.GameId && (x.UserId1 == r.UserId || x.UserId2 == r.UserId));
				if (g != null && g.UserId1 == r.UserId) chats[g.GameId].UserId1Hidden = true;
				if (g != null && g.UserId2 == r.UserId) chats[g.GameId].UserId2Hidden = true;
				Send(c, "GameHideResponse", new bssBooleanResponse { Result = g != null, Value = r.GameId });
			});

			// bssUserRequest(UserId, GameId): the other player wins a running game
			On("GameGiveUp", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				var g = games.Find(x => x.GameId == r.GameId && (x.UserId1 == r.UserId || x.UserId2 == r.UserId));
				if (g == null)
					return;
				long other = g.UserId1 == r.UserId ? g.UserId2 : g.UserId1;
				if (!g.isGameFinished)
				{
					Finish(g, other);
					Push(other, "GameUpdate", GameFor(g, other));
				}
				Send(c, "GameGiveUpResponse", GameFor(g, r.UserId));
			});
		}

		void Finish(bssGame g, long winnerId)
		{
			g.isGameFinished = true;
			g.FlagWinnerUserId = winnerId;
			g.LastPlayed = DateTime.Now;
		}
	}
}

// Stand-in for the game's server: the chat of a game (ChatGet, ChatAdd, ChatRead, ChatIsTyping). A new line and
// the typing notice are pushed to the other player as "ChatAddLine" (bssChatMessageAdd) and "ChatIsTyping".
// A line counts as unread (bssGame.ChatUnread) until the other player gets the history or reads it.
using System;
using System.Linq;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		void AddChatCommands()
		{
			// bssUserRequest(UserId, GameId): the whole chat; the other player's lines count as read
			On("ChatGet", (c, json) =>
			{
				var r = Read<bssUserRequest>(json);
				if (!chats.TryGetValue(r.GameId, out var chat))
					return;
				foreach (var m in chat.Messages.Where(m => m.UserId != r.UserId))
					m.OpponentRead = true;
				Send(c, "ChatGetResponse", chat);
			});

			// no reply: the client shows its own line at once
			On("ChatAdd", (c, json) =>
			{
				var a = Read<bssChatMessageAdd>(json);
				var g = games.Find(x => x.GameId == a.GameId);
				if (g == null)
					return;
				var chat = chats[a.GameId];
				var m = new bssChatMessage(nextMessageId++, a.GameId, a.UserId, a.Message, false, a.ImageUrl ?? "");
				chat.Messages.Add(m);
				chat.LastPlayed = m.Created;
				chat.LastMessage = a.Message;
				a.MessageId = m.MessageId;
				Push(g.UserId1 == a.UserId ? g.UserId2 : g.UserId1, "ChatAddLine", a);
			});

			// the other player's lines up to MessageId count as read; no reply
			On("ChatRead", (c, json) =>
			{
				var r = Read<bssChatRead>(json);
				if (chats.TryGetValue(r.GameId, out var chat))
					foreach (var m in chat.Messages.Where(m => m.UserId != r.UserId && m.MessageId <= r.MessageId))
						m.OpponentRead = true;
			});

			On("ChatIsTyping", (c, json) =>
			{
				var t = Read<bssChatIsTyping>(json);
				var g = games.Find(x => x.GameId == t.GameId);
				if (g == null)
					return;
				t.When = DateTime.Now;
				Push(g.UserId1 == t.UserId ? g.UserId2 : g.UserId1, "ChatIsTyping", t);
			});
		}
	}
}

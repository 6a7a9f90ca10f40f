// Stand-in for the game's server: the settings pages' commands (SocialLoginUpdate, UserUpdatePhoto, UserDelete,
// SupportCreate, GetHelpDocument).
using System;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		void AddSettingsCommands()
		{
			// a user name or e-mail already in use by another user fails with a popup
			On("SocialLoginUpdate", (c, json) =>
			{
				var u = Read<bssSocialLoginUpdate>(json);
				var user = User(u.UserId);
				SocialLoginPopup popup = null;
				if (user == null)
					popup = new SocialLoginPopup { Title = "UserNotFound", Message = "UserNotFoundMessage", Button = "Okay" };
				else if (u.Username != "" && users.Exists(x => x != user && x.Username.Equals(u.Username, StringComparison.OrdinalIgnoreCase)))
					popup = new SocialLoginPopup { Title = "PageCreateUsernameNotAvailable", Message = "PageCreateUsernameNotAvailableMessage", Button = "Okay" };
				else if (u.Email != "" && users.Exists(x => x != user && x.Email.Equals(u.Email, StringComparison.OrdinalIgnoreCase)))
					popup = new SocialLoginPopup { Title = "PageCreateEmailUsed", Message = "PageCreateEmailUsedMessage", Button = "Okay" };
				if (popup != null)
				{
					Send(c, "SocialLoginUpdateResponse", new bssSocialLoginUpdateResponse { HasPopup = true, Popup = popup });
					return;
				}
				// the 7-argument form (a user name of its own) also changes the login
				if (u.Username != "")
				{
					user.Username = u.Username;
					user.Password = u.Password;
					user.Email = u.Email;
				}
				user.Name = u.Name;
				user.Location = u.Location;
				user.Description = u.Description;
				UpdateGames(user);
				Send(c, "SocialLoginUpdateResponse", new bssSocialLoginUpdateResponse { IsSuccess = true });
			});

			// Photo: a name upload.ashx handed out, or "" to remove the photo
			On("UserUpdatePhoto", (c, json) =>
			{
				var p = Read<bssUserUpdatePhoto>(json);
				var user = User(p.UserId);
				if (user != null)
				{
					user.Photo = p.Photo;
					UpdateGames(user);
				}
				Send(c, "UserUpdatePhotoResponse", new bssBooleanResponse { Result = user != null });
			});

			// removes the user who is logged in on this socket, if the credentials are the user's
			On("UserDelete", (c, json) =>
			{
				var d = Read<bssUserDelete>(json);
				var user = User(c.UserId);
				bool ok = user != null && (user.Username != "" ? user.Username == d.Username && user.Password == d.Password
					: user.FacebookId == d.FacebookId && user.AppleId == d.AppleId && user.GoogleId == d.GoogleId);
				if (ok)
				{
					users.Remove(user);
					friends.RemoveAll(f => f.UserId == user.UserId || f.FriendId == user.UserId);
					blocked.RemoveAll(b => b.UserId == user.UserId || b.BlockedId == user.UserId);
					c.UserId = 0;
				}
				Send(c, "UserDeleteResponse", new bssBooleanResponse { Result = ok });
			});

			On("SupportCreate", (c, json) =>
			{
				if (RefuseTickets)
				{
					Send(c, "SupportCreateResponse", new bssBooleanResponse { Result = false });
					return;
				}
				tickets.Add(Read<bssSupport>(json));
				Send(c, "SupportCreateResponse", new bssBooleanResponse { Result = true, Value = tickets.Count });
			});

			// the payload is the bare language id
			On("GetHelpDocument", (c, json) =>
			{
				int language = Read<int>(json);
				Send(c, "GetHelpDocumentResponse", new bssStringResponse { Value = data.Help.TryGetValue(language, out var text) ? text : data.Help[2] });
			});
		}

		/// <summary>The user's name, photo and Plus as the games show them.</summary>
		void UpdateGames(bssUser user)
		{
			foreach (var g in games)
			{
				if (g.UserId1 == user.UserId) { g.UserName1 = DisplayName(user); g.UserPhoto1 = user.Photo; g.IsUser1Plus = user.IsVIP; }
				if (g.UserId2 == user.UserId) { g.UserName2 = DisplayName(user); g.UserPhoto2 = user.Photo; g.IsUser2Plus = user.IsVIP; }
			}
		}
	}
}

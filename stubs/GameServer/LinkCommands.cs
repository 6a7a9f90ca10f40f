// Stand-in for the game's server: the link and login commands (Ping, SetSocketUserId, SocialLogin, UserCreate,
// RegisterDevice, UserLogout).
using System;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		void AddLinkCommands()
		{
			On("Ping", (c, json) =>
			{
				var p = Read<bssPing>(json);
				Send(c, "PingResponse", new bssStringResponse { Value = "Pong: user " + p.UserId + ", session " + p.SessionId + ", " + DateTime.Now.ToString("HH:mm:ss") });
			});

			// ties the socket to the user, so pushes for the user reach it; no reply
			On("SetSocketUserId", (c, json) =>
			{
				var s = Read<bssSetSocketUserId>(json);
				if (User(s.UserId) != null)
					c.UserId = s.UserId;
			});

			On("SocialLogin", (c, json) =>
			{
				var s = Read<bssSocialLogin>(json);
				bssUser user;
				if (s.Provider == "Ixlevel")
					user = users.Find(u => u.Username != "" && u.Username.Equals(s.Username, StringComparison.OrdinalIgnoreCase) && u.Password == s.Password);
				else
					user = users.Find(u => s.ProviderUserId != "" && SocialId(u, s.Provider) == s.ProviderUserId) ?? CreateSocialUser(s);
				if (user == null)
				{
					Send(c, "SocialLoginResponse", new bssSocialLoginResponse
					{
						Session = new bssUserSession(),
						HasPopup = true,
						Popup = new SocialLoginPopup { Title = "LoginWrong", Message = "LoginWrongMessage", Button = "Okay" }
					});
					return;
				}
				c.UserId = user.UserId;
				user.LastLogin = DateTime.Now;
				user.ProtocolVersion = c.ProtocolVersion;
				userLogins[user.UserId] = (userLogins.TryGetValue(user.UserId, out var n) ? n : 0) + 1;
				userLanguage[user.UserId] = s.AppLanguageId;
				Send(c, "SocialLoginResponse", new bssSocialLoginResponse { IsSuccess = true, Session = NewSession(user) });
			});

			// Value: the new user's id, or -1 (missing user name, password or e-mail), -2 (user name taken), -3 (e-mail taken)
			On("UserCreate", (c, json) =>
			{
				var u = Read<bssUserCreate>(json);
				long result;
				if (u.Username.Length < 3 || u.Password.Length < 3 || u.Email == "")
					result = -1;
				else if (users.Exists(x => x.Username.Equals(u.Username, StringComparison.OrdinalIgnoreCase)))
					result = -2;
				else if (users.Exists(x => x.Email.Equals(u.Email, StringComparison.OrdinalIgnoreCase)))
					result = -3;
				else
					result = AddUser(new bssUser { Username = u.Username, Password = u.Password, Email = u.Email, Name = u.Name, FacebookId = u.FacebookId }, u.AppLanguageId).UserId;
				Send(c, "UserCreateResponse", new bssBooleanResponse { Result = result > 0, Value = result });
			});

			// stores the push token of the device; no reply
			On("RegisterDevice", (c, json) =>
			{
				var d = Read<bssRegisterDevice>(json);
				devices.RemoveAll(x => x.DeviceId == d.DeviceId);
				devices.Add(d);
			});

			On("UserLogout", (c, json) =>
			{
				// the socket is no longer tied to the user
				bool ok = User(c.UserId) != null;
				c.UserId = 0;
				Send(c, "UserLogoutResponse", new bssBooleanResponse { Result = ok });
			});
		}

		bssUser AddUser(bssUser user, int languageId)
		{
			user.UserId = nextUserId++;
			user.Tokens = data.StartTokens;
			user.Created = DateTime.Now;
			users.Add(user);
			userLanguage[user.UserId] = languageId;
			return user;
		}

		static string SocialId(bssUser u, string provider)
		{
			return provider == "Apple" ? u.AppleId : provider == "Google" ? u.GoogleId : provider == "Facebook" ? u.FacebookId.ToString() : "";
		}

		/// <summary>The first sign-in with a provider makes the account, without a user name of its own.</summary>
		bssUser CreateSocialUser(bssSocialLogin s)
		{
			if (s.ProviderUserId == "" || s.Provider != "Apple" && s.Provider != "Google" && s.Provider != "Facebook")
				return null;
			var user = new bssUser { Name = s.Name, Email = s.Email };
			if (s.Provider == "Apple") user.AppleId = s.ProviderUserId;
			if (s.Provider == "Google") user.GoogleId = s.ProviderUserId;
			if (s.Provider == "Facebook") user.FacebookId = long.TryParse(s.ProviderUserId, out var id) ? id : 0;
			return AddUser(user, s.AppLanguageId);
		}
	}
}

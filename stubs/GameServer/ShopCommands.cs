// Stand-in for the game's server: tokens and ad-free (TokenAdd, TokenAddGoogle, NoAdsAdd, NoAdsAddGoogle).
// TokenAdd carries either a store receipt (bssReceipt: the tokens of the product it names are credited) or a
// bssToken (Tokens added or, negative, spent). No receipt validation service exists: a receipt is taken as sent.
using System;
using System.Text.RegularExpressions;
using IxlevelShared;

namespace GameServer
{
	public partial class Server
	{
		void AddShopCommands()
		{
			foreach (string command in new[] { "TokenAdd", "TokenAddGoogle" })
				On(command, (c, json) => TokenAdd(c, command, json));
			foreach (string command in new[] { "NoAdsAdd", "NoAdsAddGoogle" })
				On(command, (c, json) => NoAdsAdd(c, command, json));
		}

		// Value: the user's tokens after; Reason: the tokens added (a number, as the client reads it)
		void TokenAdd(Client c, string command, string json)
		{
			var receipt = Read<bssReceipt>(json);
			var user = User(receipt.UserId);
			int tokens = receipt.IAPPaymentProductIdentifier != ""
				? int.Parse(Regex.Match(receipt.IAPPaymentProductIdentifier, @"(\d+)$").Groups[1].Value)
				: receipt.Tokens;
			if (user == null || user.Tokens + tokens < 0)
			{
				Send(c, command + "Response", new bssBooleanResponse { Reason = "0", Value = user?.Tokens ?? 0 });
				return;
			}
			user.Tokens += tokens;
			tokenLog.Add(new bssToken(tokenLog.Count + 1, user.UserId, tokens, receipt.IAPPaymentProductIdentifier != "" ? receipt.IAPPaymentProductIdentifier : Read<bssToken>(json).Reason));
			Send(c, command + "Response", new bssBooleanResponse { Result = true, Reason = tokens.ToString(), Value = user.Tokens });
		}

		// Reason: the receipt's OfferId; Value: the user's tokens
		void NoAdsAdd(Client c, string command, string json)
		{
			var receipt = Read<bssReceipt>(json);
			var user = User(receipt.UserId);
			if (user != null)
			{
				user.IsVIP = true;
				user.BlockedUsersMax = data.BlockedUsersMaxVIP;
				UpdateGames(user);
			}
			Send(c, command + "Response", new bssBooleanResponse { Result = user != null, Reason = receipt.OfferId ?? "", Value = user?.Tokens ?? 0 });
		}
	}
}

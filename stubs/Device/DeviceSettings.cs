// Stand-in for the phone's network setup: points the app's game server list and photo upload hosts at this machine from settings, leaving the code's values as the defaults.
using System;
using System.Linq;
using Ixlevel.Forms.Helpers;

namespace DeviceStandIn
{
	static class DeviceSettings
	{
		/// <summary>
		/// IXLEVEL_SERVER ("host:port", several comma-separated) replaces Socket.Current.ServersList, repeated to the list's length since
		/// the first server is drawn from that length; IXLEVEL_UPLOAD_URL (a base URL) takes the two photo uploads.
		/// </summary>
		public static void Apply()
		{
			string servers = Environment.GetEnvironmentVariable("IXLEVEL_SERVER");
			if (!string.IsNullOrEmpty(servers))
			{
				var list = servers.Split(',').Select(s => s.Trim()).ToArray();
				int length = Math.Max(list.Length, Socket.Current.ServersList.Length);
				Socket.Current.ServersList = Enumerable.Range(0, length).Select(i => list[i % list.Length]).ToArray();
			}
			string upload = Environment.GetEnvironmentVariable("IXLEVEL_UPLOAD_URL");
			if (!string.IsNullOrEmpty(upload))
			{
				Socket.Current.UploadPhotoUrl = upload.TrimEnd('/') + "/upload.ashx";
				Socket.Current.UploadChatUrl = upload.TrimEnd('/') + "/upload_chat.ashx";
			}
		}
	}
}

// Stand-in for the phone's network setup: points the app's game server list and photo upload hosts at this machine from settings, leaving the code's values as the defaults.
using System;
using System.Linq;
using System.Net;
using Ixlevel.Forms.Helpers;

namespace DeviceStandIn
{
	static class DeviceSettings
	{
		/// <summary>
		/// The upload addresses written in the app (ChatVM, ProfileEditVM).
		/// </summary>
		static readonly string[] UploadHosts = { "https://www.upload-host.example/", "http://www.photoupload.example/" };

		/// <summary>
		/// IXLEVEL_SERVER ("host:port", several comma-separated) replaces Socket.Current.ServersList, repeated to the list's length since
		/// the first server is drawn from that length; IXLEVEL_UPLOAD_URL (a base URL) receives the requests sent to the upload hosts.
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
				foreach (string host in UploadHosts)
					WebRequest.RegisterPrefix(host, new Redirect(host, upload.TrimEnd('/') + "/"));
			}
		}

		class Redirect : IWebRequestCreate
		{
			readonly string from, to;

			public Redirect(string from, string to)
			{
				this.from = from;
				this.to = to;
			}

			public WebRequest Create(Uri uri) => WebRequest.CreateHttp(to + uri.AbsoluteUri.Substring(from.Length));
		}
	}
}

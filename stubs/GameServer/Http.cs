// Stand-in for the game's server: the photo host. upload.ashx (profile photo) and upload_chat.ashx
// (chat photo) take the multipart file post the client's WebClient.UploadFile makes; photos/<name> serves them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public partial class Server
	{
		HttpListener http;
		readonly Dictionary<string, byte[]> photos = new Dictionary<string, byte[]>();

		public int HttpPort { get; private set; }
		/// <summary>Base URL handed out in the session as ImageServerUrl; a stored photo is ImageServerUrl + name.</summary>
		public string ImageServerUrl => "http://127.0.0.1:" + HttpPort + "/photos/";
		public string HttpUrl => "http://127.0.0.1:" + HttpPort + "/";

		void StartHttp(int port)
		{
			// 0: the next free port after the game port
			for (int p = port > 0 ? port : Port + 1; ; p++)
			{
				if (port == 0 && !IsFree(p)) continue;
				http = new HttpListener();
				http.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { http.Start(); }
				catch (HttpListenerException) when (port == 0) { continue; }
				HttpPort = p;
				break;
			}
			_ = HttpLoop();
		}

		static bool IsFree(int port)
		{
			try
			{
				var l = new TcpListener(IPAddress.Loopback, port);
				l.Start();
				l.Stop();
				return true;
			}
			catch (SocketException) { return false; }
		}

		async Task HttpLoop()
		{
			while (http.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await http.GetContextAsync(); }
				catch (Exception) { return; }
				try { Serve(ctx); }
				catch (Exception ex) { Log("HTTP failed: " + ex.Message); ctx.Response.StatusCode = 500; }
				ctx.Response.Close();
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			Log("HTTP " + ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery);
			if (path.EndsWith("/upload.ashx") || path.EndsWith("/upload_chat.ashx"))
			{
				byte[] file = ReadUploadedFile(ctx.Request);
				string reply;
				if (file == null || file.Length == 0)
					reply = "ERROR: no file";
				else
				{
					bool chat = path.EndsWith("/upload_chat.ashx");
					string name = (chat ? "chat_" + ctx.Request.QueryString["GameId"] + "_" : "") + Guid.NewGuid().ToString("N") + ".jpg";
					lock (photos) photos[name] = file;
					// the profile page stores the name in User.Photo; the chat line takes the whole URL
					reply = chat ? ImageServerUrl + name : name;
				}
				Write(ctx.Response, "text/plain", Encoding.UTF8.GetBytes(reply));
				return;
			}
			byte[] photo;
			lock (photos) photos.TryGetValue(Path.GetFileName(path), out photo);
			if (path.Contains("/photos/") && photo != null)
				Write(ctx.Response, "image/jpeg", photo);
			else
				ctx.Response.StatusCode = 404;
		}

		static void Write(HttpListenerResponse response, string contentType, byte[] data)
		{
			response.ContentType = contentType;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}

		/// <summary>The file part of a multipart/form-data post, or the raw body when it is not multipart.</summary>
		static byte[] ReadUploadedFile(HttpListenerRequest request)
		{
			var ms = new MemoryStream();
			request.InputStream.CopyTo(ms);
			byte[] body = ms.ToArray();
			string type = request.ContentType ?? "";
			int b = type.IndexOf("boundary=");
			if (b < 0)
				return body;
			byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
			int start = IndexOf(body, boundary, 0);
			int data = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start) + 4;
			int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n").Concat(boundary).ToArray(), data);
			if (start < 0 || data < 4 || end < 0)
				return null;
			return body.AsSpan(data, end - data).ToArray();
		}

		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			int i = from < 0 ? -1 : data.AsSpan(from).IndexOf(pattern);
			return i < 0 ? -1 : i + from;
		}
	}
}

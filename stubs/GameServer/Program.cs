// Stand-in for the game's server: start it with `dotnet run --project stubs/GameServer -- [port] [httpPort]`
// (or IXLEVEL_SERVER_PORT / IXLEVEL_HTTP_PORT; port 11000 by default, 0 picks a free one, the HTTP port defaults to the next free).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("IXLEVEL_SERVER_PORT") ?? "11000");
			int httpPort = int.Parse(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("IXLEVEL_HTTP_PORT") ?? "0");
			var server = new Server();
			server.Start(port, httpPort);
			Console.WriteLine("Game server listening on 127.0.0.1:" + server.Port);
			Console.WriteLine("Photo uploads and photos on " + server.HttpUrl + " (upload.ashx, upload_chat.ashx, photos/)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

// Stand-in for the game's server: the TCP transport. It reads the client's frames (deflate of UTF-16
// "Command[ver]|json", then ASCII "<EOF>") and writes replies and pushes as "Command|json" framed the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IxlevelShared;

namespace GameServer
{
	public class Client
	{
		public TcpClient Tcp;
		public NetworkStream Stream;
		public long UserId;
		/// <summary>The version in the client's last frame header ("Command[4]|...").</summary>
		public int ProtocolVersion;
		public readonly object WriteLock = new object();
	}

	public partial class Server
	{
		static readonly byte[] Eof = Encoding.ASCII.GetBytes("<EOF>");
		readonly Dictionary<string, Action<Client, string>> commands = new Dictionary<string, Action<Client, string>>();
		readonly List<Client> clients = new List<Client>();
		readonly object stateLock = new object();
		TcpListener listener;

		public int Port { get; private set; }
		public Action<string> Log = Console.WriteLine;

		public Server()
		{
			LoadQuestions();
			AddLinkCommands();
			AddGameCommands();
			AddFriendCommands();
			AddChatCommands();
			AddLeaderboardCommands();
			AddTournamentCommands();
			AddShopCommands();
			AddSettingsCommands();
		}

		/// <summary>Listens on loopback; port 0 picks a free port (read it back from Port and HttpPort).</summary>
		public void Start(int port, int httpPort)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			StartHttp(httpPort);
			_ = AcceptLoop();
		}

		public void Stop()
		{
			listener.Stop();
			http.Close();
			lock (clients)
				foreach (var c in clients.ToList())
					c.Tcp.Close();
		}

		void On(string command, Action<Client, string> handler)
		{
			commands[command] = handler;
		}

		async Task AcceptLoop()
		{
			while (true)
			{
				TcpClient tcp;
				try { tcp = await listener.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				var c = new Client { Tcp = tcp, Stream = tcp.GetStream() };
				lock (clients) clients.Add(c);
				Log("Client connected: " + tcp.Client.RemoteEndPoint);
				_ = ReadLoop(c);
			}
		}

		async Task ReadLoop(Client c)
		{
			var buffer = new byte[10240];
			var pending = new List<byte>();
			try
			{
				int n;
				while ((n = await c.Stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
				{
					pending.AddRange(buffer.Take(n));
					int pos;
					while ((pos = IndexOfEof(pending)) >= 0)
					{
						byte[] frame = pending.GetRange(0, pos).ToArray();
						pending.RemoveRange(0, pos + Eof.Length);
						Handle(c, frame.ToUncompressedString());
					}
				}
			}
			catch (Exception) { }
			lock (clients) clients.Remove(c);
			c.Tcp.Close();
			Log("Client disconnected (user " + c.UserId + ")");
		}

		static int IndexOfEof(List<byte> data)
		{
			for (int i = 0; i + Eof.Length <= data.Count; i++)
			{
				int j = 0;
				while (j < Eof.Length && data[i + j] == Eof[j]) j++;
				if (j == Eof.Length) return i;
			}
			return -1;
		}

		void Handle(Client c, string text)
		{
			int bar = text.IndexOf('|');
			string head = text.Substring(0, bar);
			string json = text.Substring(bar + 1);
			string command = head.Contains("[") ? head.Remove(head.IndexOf('[')) : head;
			if (head.Contains("["))
				int.TryParse(head.Substring(command.Length + 1).TrimEnd(']'), out c.ProtocolVersion);
			Log("IN  << " + command + " (user " + c.UserId + ")");
			if (!commands.TryGetValue(command, out var handler))
			{
				Log("Unknown command: " + command);
				return;
			}
			try
			{
				lock (stateLock) handler(c, json);
			}
			catch (Exception ex)
			{
				Log("Command " + command + " failed: " + ex);
			}
		}

		/// <summary>Writes "command|json&lt;EOF&gt;" to one socket; the json is the one bssCommandPackage makes.</summary>
		public void Send(Client c, string command, object obj)
		{
			byte[] body = (command + "|" + new bssCommandPackage(0, command, obj).GetJson()).ToCompressedByteArray();
			byte[] frame = body.Concat(Eof).ToArray();
			lock (c.WriteLock)
			{
				try { c.Stream.Write(frame, 0, frame.Length); }
				catch (Exception) { return; }
			}
			Log("OUT >> " + command + " (user " + c.UserId + ")");
		}

		/// <summary>Sends to every socket that SetSocketUserId (or a login) tied to the user.</summary>
		public void Push(long userId, string command, object obj)
		{
			List<Client> targets;
			lock (clients) targets = clients.Where(x => x.UserId == userId && userId > 0).ToList();
			foreach (var c in targets)
				Send(c, command, obj);
		}

		static T Read<T>(string json)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
		}
	}
}

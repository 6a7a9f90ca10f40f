/*
 * Keeps one TCP connection to a game server alive and frames the messages sent over it.
 * ConnectServer hooks this class's own handlers onto its action fields, then starts a background
 * loop. That loop calls ConnectAsync, and after a lost connection it moves to the next entry in
 * ServersList; while connected it sends a Ping every pingDelay seconds. ConnectAsync opens the
 * client, identifies the user, writes out packages queued while offline and starts a BeginReceive
 * chain. In that chain ReadCallback gathers bytes in bufferTotal and splits each message ended by
 * charsEnd into a command and JSON. Failed connects raise ServerRefuses, which drives a no-server
 * popup, and DisconnectServer closes the socket and removes the handlers ConnectServer added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IxlevelShared;
using JalbeZo.Helpers;
using Ixlevel.Forms.Popups;
using Rg.Plugins.Popup.Services;

namespace Ixlevel.Forms.Helpers
{
	public class SocketHelper
	{
		#pragma warning disable CS0067
		/// <summary>
		/// These are plain delegate fields, so handlers are added and removed with += and -=, and
		/// every place that raises one checks it for null first.
		/// </summary>
		public Action<bssConnectionEventArgs> OnSocketConnected;
		public Action<bssConnectionEventArgs> OnSocketDisconnected;
		public Action<bssConnectionEventArgs> OnSocketFailedConnect;
		public Action<bssPackageEventArgs> OnPackageSent;
		public Action<bssPackageEventArgs> OnPackageReceived;
		public Action OnUserReconnectSuccess;
		public Action OnUserToManyRefuses;


		/// <summary>
		/// Index into ServersList of the server ConnectAsync will use. It is randomised at
		/// construction and whenever the list is replaced, and the control loop advances it with
		/// wrap-around.
		/// </summary>
		private int ServersPointer = 0;
		public bool IsConnected { get; set; }
		public bool IsBackgrounded { get; set; }
		public bool IsNoInternetPopupVisible { get; set; }
		public bool IsNoGameServerPopupVisible { get; set; }

		/// <summary>
		/// Read from the TcpClient itself rather than from IsConnected, which the loop and
		/// callbacks set on their own.
		/// </summary>
		public string Status
		{
			get
			{
				if (_client == null || !_client.Connected) {
					return "Disconnected";
				}
				return "Connected";
			}
		}

		public TcpClient _client { get; set; }
		public string CurrentServer = "";
		private string[] serversList = new string[]{"appserver02.gameservers.example","appserver03.gameservers.example"};
		/// <summary>
		/// Entries are "host" (port 11000) or "host:port". Setting a new list draws a new start
		/// server from it, as the constructor does.
		/// </summary>
		public string[] ServersList
		{
			get { return serversList; }
			// Random.Next(Length) gives an index from 0 to Length-1, so the pointer stays inside
			// the new list.
			set { serversList = value; ServersPointer = new Random().Next(serversList.Length); }
		}
		// Photo upload handlers (profile photo, chat photo); runs and tests may point them elsewhere.
		public string UploadPhotoUrl = "http://www.photoupload.example/upload.ashx";
		public string UploadChatUrl = "https://www.upload-host.example/upload_chat.ashx";
		private NetworkStream _stream { get; set; }
		/// <summary>
		/// Size of each receive chunk. A message longer than this arrives over several ReadCallback
		/// calls and is joined in bufferTotal.
		/// </summary>
		public const int BufferSize = 10240; // i.e. 10 KB
		public byte[] buffer;
		/// <summary>
		/// charsSplit separates command from JSON inside a decompressed message, while charsEnd
		/// ends each compressed message in the raw stream and is searched for as ASCII.
		/// </summary>
		public string charsSplit = "|";
		public string charsEnd = "<EOF>";
		/// <summary>
		/// Compressed packages that could not be written. It is guarded by unsentLock and written
		/// out in insertion order by the next ConnectAsync that gets a stream.
		/// </summary>
		private List<byte[]> unsentBuffer = new List<byte[]>();
		public object unsentLock = new object();
		/// <summary>
		/// Failed connects counted since the last reset. With two servers the popup threshold is 2
		/// × 2 = 4 failures.
		/// </summary>
		public int ServerRefuses = 0;
		PopupNoServer popupNoGameServer;
		public int socketTimeoutMs = 5000;
		/// <summary>
		/// Loop pause in milliseconds: 250 normally and 3000 while the no-internet popup flag is
		/// set. pingDelay is in seconds.
		/// </summary>
		public int giveUpLoopSleep = 250;
		public int giveUpLoopSleepNoNetwork = 3000;
		public int pingDelay = 30;

		/// <summary>
		/// Received bytes not yet consumed as complete messages; it starts empty.
		/// </summary>
		public Byte[] bufferTotal;

		#region SOCKETS connect / disconnect
		/// <summary>
		/// Constructor
		/// </summary>
		public SocketHelper()
		{
			buffer = new byte[BufferSize];
			bufferTotal = new byte[0];
			ServersPointer = new Random().Next(ServersList.Length);
		}
		public void ConnectServer()
		{
			Log.Current.WriteLine ("ConnectServer called ...");
			// Resetting here makes the popup threshold count from this call.
			this.ServerRefuses = 0;

			Log.Current.WriteLine ("Subscribing socket events ...");
			// Each call adds every handler again, and only DisconnectServer removes them. Calling
			// ConnectServer twice without disconnecting makes each handler run twice per raise.
			this.OnSocketConnected += Action_OnSocketConnected;
			this.OnSocketDisconnected += Action_OnSocketDisconnected;
			this.OnSocketFailedConnect += Action_OnSocketFailedConnect;
			this.OnPackageSent += Action_OnPackageSent;
			this.OnPackageReceived += Action_OnPackageReceived;
			this.OnUserToManyRefuses += Action_OnUserToManyRefuses;
			this.OnUserReconnectSuccess += Action_OnUserReconnectSuccess;

			Log.Current.WriteLine ("Spawning new async thread to run socket connect and control loop!");
			// Not awaited, so ConnectServer returns at once while the loop runs on a pool thread
			// that it blocks with Thread.Sleep.
			System.Threading.Tasks.Task.Run (async () => 
			{
				try
				{
					Log.Current.WriteLine ("Calling: ConnectAsync()");
					await ConnectAsync ();
					DateTime lastPing = DateTime.Now;
					Log.Current.WriteLine ("Beginning socket control loop!");
					Boolean giveUp = false;
					// giveUp is never set inside the loop, so the loop ends only once
					// IsBackgrounded becomes true.
					while (giveUp == false && this.IsBackgrounded == false) {
						if (!IsNoInternetPopupVisible)
						{
							Thread.Sleep (this.giveUpLoopSleep);
						} else {
							Thread.Sleep (this.giveUpLoopSleepNoNetwork);
						}
						if (this.IsConnected == false) {
							if(this.IsBackgrounded == true)
							{
								Log.Current.WriteLine("We are NOT connected - but we skip hitting a new server as we are backgrounded!");
							} else {
								Log.Current.WriteLine("We are NOT connected - lets hit a new server! (ServerRefuses: "+this.ServerRefuses.ToString()+")");
								// Wraps round the list: with two servers, pointer 1 becomes 2 and
								// is then reset to 0.
								this.ServersPointer++;
								if (this.ServersPointer == this.ServersList.Length) {
									this.ServersPointer = 0;
								}
								await ConnectAsync ();
								// did we reach max server refuse count?
								// then show a server unavailable popup ....
								if (this.ServerRefuses == this.ServersList.Length * 2) {
									if (this.OnUserToManyRefuses != null) {
										this.OnUserToManyRefuses ();
									}
								}
							}
						} else {
							//send PING package every X seconds to keep connection alive!
							if (((DateTime.Now - lastPing).TotalSeconds > this.pingDelay)) {
								// lastPing moves on even when no user is logged in and nothing is
								// sent.
								lastPing = DateTime.Now;
								if (Session.Current.User != null && Session.Current.User.UserId > 0) {
									await Socket.Current.SendPackageAsync (new bssCommandPackage (Settings.Current.ProtocolVersion, "Ping", new bssPing () {
										UserId = Session.Current.User.UserId,
										SessionId = Session.Current.Session.SessionId,
										Udid = Settings.Current.DeviceUdid
									}));
								}
							}
						}
					}
					Log.Current.WriteLine ("ConnectServer loop ended!");
					Log.Current.WriteLine ("GiveUp: " + giveUp.ToString ());
					Log.Current.WriteLine ("IsBackgrounded: " + this.IsBackgrounded.ToString ());
				} catch (Exception exc) 
				{
					Log.Current.WriteLine ("Socket control loop threw an exception!");
					Log.Current.Exception (exc);
				}
			});
			Log.Current.WriteLine ("ConnectServer finished ...");
		}


		/// <summary>
		/// Runs on whichever thread raised OnSocketConnected. Errors from removing the popup are
		/// swallowed, so a page that is already gone does no harm.
		/// </summary>
		public async void Action_OnSocketConnected(bssConnectionEventArgs args)
		{
			Log.Current.WriteLine("Socket connected ...");

			// if our popup is visible - we remove it
			if (IsNoGameServerPopupVisible == true) {
				ServerRefuses = 0;
				IsNoGameServerPopupVisible = false;
				try
				{
					await PopupNavigation.Instance.RemovePageAsync(popupNoGameServer);				
				}
				catch(Exception)
				{
				}

			}
		}
		public void Action_OnSocketDisconnected(bssConnectionEventArgs args)
		{
			Log.Current.WriteLine("Socket disconnected ...");
		}
		public void Action_OnSocketFailedConnect(bssConnectionEventArgs args)
		{
			Log.Current.WriteLine ("Socket failed connecting ...");
			// Cleared again by ConnectServer, by a connect while the popup is visible, or by
			// Action_OnUserReconnectSuccess.
			this.ServerRefuses += 1;
		}
		public void Action_OnPackageSent(bssPackageEventArgs args)
		{
		}
		public void Action_OnPackageReceived(bssPackageEventArgs args)
		{
		}
		/// <summary>
		/// async void, so whoever raises OnUserToManyRefuses does not wait for the popup push.
		/// </summary>
		public async void Action_OnUserToManyRefuses()
		{
			Log.Current.WriteLine ("Failed connecting to many times - lets show NO NETWORK popup ...");
			IsNoGameServerPopupVisible = true;
			popupNoGameServer = new PopupNoServer();
			await PopupNavigation.Instance.PushAsync(popupNoGameServer);				
		}
		public async void Action_OnUserReconnectSuccess()
		{
			Log.Current.WriteLine ("Reconnected - lets remove NO NETWORK popup ...");
			ServerRefuses = 0;
			IsNoGameServerPopupVisible = false;
			try
			{
				await PopupNavigation.Instance.RemovePageAsync(popupNoGameServer);				
			}
			catch(Exception)
			{
			}
		}
		/// <summary>
		/// Uses the entry at ServersPointer and splits it at the first colon, so "host:12000" gives
		/// host and 12000, and a bare host uses port 11000. It returns true on every path; socket
		/// and I/O failures are reported only through OnSocketFailedConnect, and other failures
		/// only in the log.
		/// </summary>
		private async Task<bool> ConnectAsync()
		{
			Log.Current.WriteLine ("ConnectAsync START");
			try
			{
				String server = ServersList [ServersPointer];
				int port = 11000;
				this.CurrentServer = server;
				if (server.Contains (":")) 
				{
					port = int.Parse (server.Substring (server.IndexOf (":")+1));
					server = server.Remove (server.IndexOf (":"));
				}
				Log.Current.WriteLine ("ConnectAsync("+server+", "+port.ToString()+") called ...");
				// This TcpClient constructor connects synchronously and throws SocketException if
				// the connect fails.
				_client = new TcpClient (server,port);
				Log.Current.WriteLine ("> getting socket stream ...");
				_stream = _client.GetStream ();
				Log.Current.WriteLine ("Socket is connected ...");
				if (_client.Connected) {
					// Raised before IsConnected is set, so handlers still see IsConnected false.
					if (OnSocketConnected != null) {
						OnSocketConnected (new bssConnectionEventArgs ());
					}
				}
				IsConnected = true;
				if (Session.Current.HasUser == true && Session.Current.User.UserId > 0) 
				{
					Log.Current.WriteLine ("Sending 'SetSocketUserId' package to identify and associate ourselves with the socket!");
					// Sent after IsConnected is true, so SendPackageAsync writes it straight to
					// the stream instead of queuing it.
					await this.SendPackageAsync (new bssCommandPackage (Settings.Current.ProtocolVersion, "SetSocketUserId", new bssSetSocketUserId (Session.Current.User.UserId, Session.Current.Session.SessionId, Settings.Current.ProtocolVersion, false)));
				}
				String serverResponse = _client.Client.RemoteEndPoint.ToString();
				if (unsentBuffer.Count > 0) {
					lock (unsentLock) {
						Log.Current.WriteLine ("Unsent packages in buffer : " + unsentBuffer.Count.ToString ());
						foreach (byte[] unsentPackage in unsentBuffer) {
							String unsentPackageAsString = CompressionExtensions.ToUncompressedString (unsentPackage);
							try {
								// Logs the text before the first "["; if there is none, Remove
								// throws and only this log line is skipped.
								Log.Current.WriteLine ("Sending package from unsentBuffer : " + unsentPackageAsString.Remove (unsentPackageAsString.IndexOf ("[")));
							} catch (Exception) {
							}
							// Writes go out in queue order but are not awaited before the list is
							// cleared.
							_stream.WriteAsync(unsentPackage, 0, unsentPackage.Length);
						}
						unsentBuffer.Clear ();
					}
				}

				Log.Current.WriteLine ("> BEFORE reading socket stream ...");
				// Starts the receive chain, which ReadCallback re-arms after each chunk.
				_client.Client.BeginReceive (buffer, 0, BufferSize, 0, new AsyncCallback (ReadCallback), null);
				Log.Current.WriteLine ("> AFTER reading socket stream ...");
			}
			catch (SocketException sockExc)
			{
				Log.Current.WriteLine ("Socket error occurred: " + sockExc.Message);
				Log.Current.WriteLine ("Socket did not connect OR timed out after " + socketTimeoutMs.ToString () + " ms!");
				if (OnSocketFailedConnect != null) {
					OnSocketFailedConnect (new bssConnectionEventArgs ());
				}
			}
			catch (IOException ioExc)
			{
				Log.Current.WriteLine ("TCP client: I/O error: " + ioExc.Message);
				Log.Current.WriteLine ("Socket did not connect OR timed out after " + socketTimeoutMs.ToString () + " ms!");
				if (OnSocketFailedConnect != null) {
					OnSocketFailedConnect (new bssConnectionEventArgs ());
				}
			}
			catch (Exception exc)
			{
				Log.Current.WriteLine ("Socket exception: " + exc.Message);
				Log.Current.Exception (exc);
			}
			Log.Current.WriteLine ("ConnectAsync END");
			return true;
		}
		public void ReadCallback(IAsyncResult ar)
		{
			String serverResponse = String.Empty;

			try
			{
				// Read data from the client socket. 
				int bytesRead = _client.Client.EndReceive(ar);


				if (bytesRead > 0) {
					// Appends the new chunk: 3 pending bytes plus 7 read gives a 10-byte
					// bufferTotal.
					Byte[] totalData = new Byte[bufferTotal.Length+bytesRead];
					bufferTotal.CopyTo(totalData,0);
					Array.Copy(buffer,0,totalData,bufferTotal.Length,bytesRead);
					bufferTotal = totalData;
					if (UnicodeEncoding.ASCII.GetString(bufferTotal).Contains(this.charsEnd)) 
					{
						var hasException = false;
						while (UnicodeEncoding.ASCII.GetString (bufferTotal).Contains (this.charsEnd) && hasException == false) 
						{
							// ASCII decoding maps one byte to one char, so the string index is
							// also the byte offset of the marker.
							int pos = UnicodeEncoding.ASCII.GetString (bufferTotal).IndexOf (this.charsEnd);
							Byte[] content = new Byte[pos];
							Buffer.BlockCopy (bufferTotal, 0, content, 0, pos);
							String commandString = "";
							String jsonString = "";
							try 
							{
								String incoming = content.ToUncompressedString();
								// "Login|{...}" splits into "Login" and "{...}". Without a "|",
								// IndexOf returns -1, Substring throws, and the catch below runs.
								commandString = incoming.Substring (0,incoming.IndexOf(this.charsSplit));
								jsonString = incoming.Substring(incoming.IndexOf(this.charsSplit)+1);
								// The 5 bytes skipped are the length of the default marker
								// "<EOF>". With 20 bytes and the marker at 12, bytes 17 to 19 stay
								// as the new 3-byte bufferTotal.
								if (bufferTotal.Length > pos+5) 
								{
									totalData = new byte[bufferTotal.Length - (pos+5)];
									Buffer.BlockCopy (bufferTotal, pos+5, totalData, 0, totalData.Length);
									bufferTotal = totalData;
								} 
								else 
								{
									bufferTotal = new byte[0];
								}
								// A message with an empty command is consumed but not raised.
								if (commandString.Equals("") == false) 
								{
									Log.Current.WriteLine("Package IN  << " + commandString);
									if (OnPackageReceived != null) {
										OnPackageReceived.Invoke(new bssPackageEventArgs() {
											Command = commandString,
											Json = jsonString,
										});
									}
								}
							}
							catch (Exception exp) 
							{
								Log.Current.WriteLine ("Socket exception #4 : " + exp.Message);
								// Any parse failure discards all buffered bytes, including later
								// complete messages.
								hasException = true; // to exit loop, as we might end up with corrupted data else ..
								bufferTotal = new byte[0]; // to avoid other issues
								Log.Current.WriteLine ("Setting hasException = true to exit package command loop - setting bufferTotal = new byte[0] to avoid more issues (command packages WILL be lost due to corrupted data!)");
							}
						}
					}
				} else {
					// server disconnected? - we send internal disconnect event ...
					this.IsConnected = false;
					if (OnSocketDisconnected != null) {
						OnSocketDisconnected (new bssConnectionEventArgs ());
					}
					return;
				}

				if (_client != null) {
					try {
						if (_client.Client != null) {
							if (_client.Client.Connected) {
								// The chain is re-armed only while the socket still reports
								// Connected.
								_client.Client.BeginReceive (buffer, 0, BufferSize, 0, new AsyncCallback (ReadCallback), null);
							} else {
								Log.Current.WriteLine ("Socket exception #1");
								Log.Current.WriteLine ("_client.Client.Connected : no");
								Log.Current.WriteLine ("Sending reconnect event to socket loop!");
								this.IsConnected = false;
								if (OnSocketDisconnected != null) {
									OnSocketDisconnected (new bssConnectionEventArgs ());
								}
							}
						}
					} catch (Exception exp) {
						Log.Current.WriteLine ("Socket exception #2 : " + exp.Message);
						Log.Current.WriteLine ("_client : " + (_client == null ? "null" : "ok"));
						if (_client != null) {
							Log.Current.WriteLine ("_client.Client : " + (_client.Client == null ? "null" : "ok"));
							if (_client.Client != null) {
								Log.Current.WriteLine ("_client.Client.Connected : " + (_client.Client.Connected ? "yes" : "no"));
								Log.Current.WriteLine ("Sending reconnect event to socket loop!");
								this.IsConnected = false;
								if (OnSocketDisconnected != null) {
									OnSocketDisconnected (new bssConnectionEventArgs ());
								}
							}
						}
					}
				}
	
			}
			catch (Exception exp) 
			{
				// Also catches EndReceive failing after DisconnectServer has closed or cleared
				// _client.
				Log.Current.WriteLine ("Socket exception #3 : " + exp.Message);
				Log.Current.WriteLine ("Sending OnDisconnected event to socket loop!");
				this.IsConnected = false;
				if (OnSocketDisconnected != null) {
					OnSocketDisconnected (new bssConnectionEventArgs ());
				}
			}
		}
		/// <summary>
		/// Shuts down both directions, ignoring socket errors, then closes and disposes the client
		/// and stream. OnSocketDisconnected is raised before the handlers are removed, so
		/// Action_OnSocketDisconnected still runs. unsentBuffer is kept.
		/// </summary>
		public bool DisconnectServer()
		{
			if (_client != null) {
				if(_client.Client != null)
				{
					Log.Current.WriteLine("Disconnecting the socket - lets signal both parties to end the socket!");
					try
					{
						_client.Client.Shutdown(SocketShutdown.Both);
					}
					catch(SocketException)
					{
					}
				}
				_client.Close();
				_client.Dispose();
				_client = null;
				if (_stream != null) {
					_stream.Close();
					_stream.Dispose();
				}
			}
			IsConnected = false;
			if (OnSocketDisconnected != null) {
				OnSocketDisconnected (new bssConnectionEventArgs ());
			}


			Log.Current.WriteLine ("Unsubscribing socket events ...");
			this.OnSocketConnected -= Action_OnSocketConnected;
			this.OnSocketDisconnected -= Action_OnSocketDisconnected;
			this.OnSocketFailedConnect -= Action_OnSocketFailedConnect;
			this.OnPackageSent -= Action_OnPackageSent;
			this.OnPackageReceived -= Action_OnPackageReceived;
			this.OnUserToManyRefuses -= Action_OnUserToManyRefuses;
			this.OnUserReconnectSuccess -= Action_OnUserReconnectSuccess;
			return true;
		}
		#endregion
		#region SOCKETS send package pass-thru (if not connected we add to buffer!)
		public async Task<bool> SendPackageAsync(bssCommandPackage cp)
		{
			// Compresses the package and passes its command name along for logging and
			// OnPackageSent.
			return await this.SendPackageAsync (cp.Command, cp.GetBytesCompressed());
		}
		/// <summary>
		/// Returns false only when the package is queued because the socket is not connected. A
		/// failed write also queues the package and marks the connection lost, yet still returns
		/// true.
		/// </summary>
		public async Task<bool> SendPackageAsync(String command, byte[] bytes)
		{						
			if (IsConnected == false)
			{
				Log.Current.WriteLine("Socket not connected - lets save package in offline buffer! ("+command+")");
				lock (this.unsentLock)
				{
					unsentBuffer.Add(bytes);
				}
				return false;
			}
			try
			{
				await _stream.WriteAsync(bytes, 0, bytes.Length);
				Log.Current.WriteLine("Package OUT >> " + command);
				if (OnPackageSent != null) 
				{
					OnPackageSent (new bssPackageEventArgs () 
					{ 
						Command = command 
					});
				}
			}
			catch (Exception exc)
			{
				Log.Current.WriteLine("----------------------------------------------------------------------");
				Log.Current.WriteLine("Exception sending command: " + command);
				Log.Current.Exception(exc);
				Log.Current.WriteLine("Exception occurred - lets save it in offline buffer!");
				Log.Current.WriteLine("----------------------------------------------------------------------");
				lock (this.unsentLock)
				{
					unsentBuffer.Add(bytes);
				}
				this.IsConnected = false;
				if (OnSocketDisconnected != null) 
				{
					OnSocketDisconnected (new bssConnectionEventArgs ());
				}
			}
			return true;
		}
		#endregion
	}
}

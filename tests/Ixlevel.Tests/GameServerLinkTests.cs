/*
 * Sends one Ping frame, built the way the app builds one, straight to a running game server over
 * TCP. It then checks the framed reply: the command name must be PingResponse, and the message
 * must name user 7 and session 3.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using IxlevelShared;
using Newtonsoft.Json;
using Xunit;

namespace Ixlevel.Tests
{
    public class GameServerLinkTests
    {
        [Fact]
        public void PingFrameMadeByTheCommandPackageIsAnsweredWithPingResponse()
        {
            var server = new GameServer.Server { Log = s => { } };
            server.Start(0, 0);
            try
            {
                using var tcp = new TcpClient("127.0.0.1", server.Port);
                var stream = tcp.GetStream();
                byte[] frame = new bssCommandPackage(4, "Ping", new bssPing { UserId = 7, SessionId = 3, Udid = "device-1" }).GetBytesCompressed();
                stream.Write(frame, 0, frame.Length);

                var received = new List<byte>();
                var buffer = new byte[1024];
                // With this timeout a silent server makes Read throw after 5 seconds instead of
                // hanging; a return of 0 means the connection closed before "<EOF>" and fails the
                // test.
                tcp.ReceiveTimeout = 5000;
                while (!Encoding.ASCII.GetString(received.ToArray()).Contains("<EOF>"))
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    Assert.True(n > 0);
                    received.AddRange(new ArraySegment<byte>(buffer, 0, n));
                }
                int end = Encoding.ASCII.GetString(received.ToArray()).IndexOf("<EOF>");
                // Only the bytes before the first "<EOF>" are compressed; once unpacked they read
                // "command|json" and are split at the first '|'.
                string reply = received.GetRange(0, end).ToArray().ToUncompressedString();

                string command = reply.Substring(0, reply.IndexOf('|'));
                var response = JsonConvert.DeserializeObject<bssStringResponse>(reply.Substring(reply.IndexOf('|') + 1));
                Assert.Equal("PingResponse", command);
                Assert.Contains("user 7, session 3", response.Value);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}

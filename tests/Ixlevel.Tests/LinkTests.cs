/*
 * Drives an app process against an in-process game server to check connection behaviour:
 * reconnecting after a sleep and resume, queuing packages while nothing listens, and the
 * no-internet popup following the network switch. Each test stops its server in a finally block,
 * so a failing assertion does not leave a listener open, and disposes its device through a using
 * block. Device output is read from the screen text that Send and WaitFor return and from the
 * accumulated Log string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Ixlevel.Tests
{
    public class LinkTests
    {
        [Fact]
        public void ResumeConnectsAgainAndTellsTheServerTheUserThenPingsAreAnswered()
        {
            var serverLog = new List<string>();
            // The log callback is called from the server while the test runs, so each append takes
            // the lock, and the final read of serverLog takes it too.
            var server = new GameServer.Server { Log = s => { lock (serverLog) serverLog.Add(s); } };
            // Port 0 is passed here and the port in use is then read back from server.Port.
            server.Start(0, 0);
            try
            {
                using (var device = DeviceProcess.LogInNewUser(server.Port, "link1"))
                {
                    device.Send("sleep");
                    device.Send("resume");
                    // Polls up to 80 half-second waits, about 40 seconds, and stops early once the
                    // device has logged the ping answer.
                    for (int i = 0; i < 80 && !device.Log.Contains("Package IN  << PingResponse"); i++)
                        device.Send("wait 0.5");

                    Assert.Contains("Disconnecting the socket", device.Log);
                    Assert.Contains("Package OUT >> SetSocketUserId", device.Log);
                    Assert.Contains("Package OUT >> Ping", device.Log);
                    Assert.Contains("Package IN  << PingResponse", device.Log);
                    // The resumed socket must be tied to a real user on the server side: some
                    // logged Ping line has to name a user other than 0.
                    lock (serverLog)
                        Assert.Contains(serverLog, l => l.StartsWith("IN  << Ping (user ") && !l.EndsWith("(user 0)"));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void NoServerPopupShowsUntilTheServerComesAndThenTheUnsentPackagesGoOut()
        {
            // Opens and closes a listener on port 0 only to learn a free port number, so the
            // device first finds nothing listening there and the server can take that same port
            // later.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = new GameServer.Server { Log = _ => { } };
            using (var device = new DeviceProcess("127.0.0.1:" + port))
            {
                // The popup must appear while no server exists.
                Assert.Contains("No game server", device.WaitFor("No game server"));

                server.Start(port, 0);
                try
                {
                    // Called with false, and the returned screen must no longer hold the popup
                    // text once the server runs.
                    Assert.DoesNotContain("No game server", device.WaitFor("No game server", false));
                    // The registration queued while offline must go out from the unsent buffer,
                    // and the server must then know exactly one device.
                    Assert.Contains("Sending package from unsentBuffer : RegisterDevice", device.Log);
                    Assert.Single(server.Devices);
                }
                finally
                {
                    server.Stop();
                }
            }
        }

        [Fact]
        public void NoInternetPopupShowsWhileTheNetworkIsOff()
        {
            var server = new GameServer.Server { Log = _ => { } };
            server.Start(0, 0);
            try
            {
                using (var device = new DeviceProcess("127.0.0.1:" + server.Port))
                {
                    // Send returns the screen after the command, so the popup is checked directly
                    // in its result.
                    Assert.Contains("== popup: PopupNoInternet", device.Send("net off"));
                    Assert.DoesNotContain("PopupNoInternet", device.Send("net on"));
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}

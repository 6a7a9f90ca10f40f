using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Ixlevel.Tests
{
    /// <summary>
    /// The device stand-in run as a child process: a fresh app with its own data folder, driven through its text screen.
    /// </summary>
    public sealed class DeviceProcess : IDisposable
    {
        readonly Process process;
        readonly StringBuilder log = new StringBuilder();

        /// <summary>
        /// The phone's data folder: a new one unless given (the same folder again is a restart of that phone); env: more settings, "NAME=value".
        /// </summary>
        public DeviceProcess(string server = "127.0.0.1:1", string dataDir = null, params string[] env)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["IXLEVEL_DATA_DIR"] = DataDir;
            start.Environment["IXLEVEL_SERVER"] = server;
            foreach (string setting in env)
                start.Environment[setting.Split('=')[0]] = setting.Substring(setting.IndexOf('=') + 1);
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

        public string DataDir { get; }

        /// <summary>
        /// The last screen printed.
        /// </summary>
        public string Screen { get; private set; }

        public string Log
        {
            get { lock (log) return log.ToString(); }
        }

        public string Send(string command)
        {
            process.StandardInput.WriteLine(command);
            return Screen = ReadScreen();
        }

        /// <summary>
        /// Waits (up to about 20 seconds) until the screen shows the text (or no longer shows it), and returns the screen.
        /// </summary>
        public string WaitFor(string text, bool shown = true)
        {
            for (int i = 0; i < 40 && Screen.Contains(text) != shown; i++)
                Send("wait 0.5");
            return Screen;
        }

        /// <summary>
        /// A fresh phone on the game server at this port that passes the welcome wizard, creates the profile <paramref name="name"/>
        /// (also its username; password "secret", e-mail name@test.dk) and is logged in with it on MainPage.
        /// </summary>
        public static DeviceProcess LogInNewUser(int port, string name, params string[] env)
        {
            var device = new DeviceProcess("127.0.0.1:" + port, null, env);
            device.WaitFor("Okay, continue");
            device.Send("tap Okay, continue");
            device.Send("tap Okay, continue");
            device.Send("tap Create new profile");
            foreach (string entry in new[] { "1=" + name, "2=" + name, "3=secret", "4=" + name + "@test.dk", "5=" + name + "@test.dk" })
                device.Send("type " + entry);
            device.Send("tap New profile");
            if (!device.WaitFor("== page: MainPage").StartsWith("== page: MainPage"))
                throw new Exception("No MainPage after creating " + name + ".\n" + device.Screen + "\nLog:\n" + device.Log);
            return device;
        }

        string ReadScreen()
        {
            var screen = new StringBuilder();
            while (true)
            {
                Task<string> line = process.StandardOutput.ReadLineAsync();
                if (!line.Wait(TimeSpan.FromSeconds(60)) || line.Result == null)
                    throw new Exception("The device stopped or hung.\n" + screen + "\nLog:\n" + Log);
                if (line.Result == "----")
                    return screen.ToString();
                screen.AppendLine(line.Result);
            }
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(5000))
                    process.Kill();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.IO.IOException)
            {
                // The device has already stopped; what the test saw stands.
            }
            process.Dispose();
        }
    }
}

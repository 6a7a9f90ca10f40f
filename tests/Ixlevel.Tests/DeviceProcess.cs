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

        public DeviceProcess(string server = "127.0.0.1:1")
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["IXLEVEL_DATA_DIR"] = Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N"));
            start.Environment["IXLEVEL_SERVER"] = server;
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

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
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}

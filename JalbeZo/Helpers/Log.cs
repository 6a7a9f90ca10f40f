using System;
using System.Collections.Generic;

namespace JalbeZo.Helpers
{
    /// <summary>
    /// Holds one lazily created LogHelper shared by the whole app.
    /// </summary>
    public class Log
    {
        public Log() { }
        public static LogHelper Current
        {
            get
            {
                var ret = LogHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        private static LogHelper CreateImplementation()
        {
            return new LogHelper();
        }
        private static readonly Lazy<LogHelper> LogHelperImplementation = new Lazy<LogHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }

    /// <summary>
    /// Keeps the app's log lines in memory (for the debugger page and support tickets) and writes
    /// each one to the error stream and the debug output, so the device's log shows them too.
    /// </summary>
    public class LogHelper
    {
        readonly List<string> lines = new List<string>();

        /// <summary>
        /// With timestamp false the text is stored as it is, without the time in front.
        /// </summary>
        public void WriteLine(string text, bool timestamp = true)
        {
            var line = timestamp ? DateTime.Now.ToString("HH:mm:ss.fff") + " " + text : text;
            lock (lines)
            {
                lines.Add(line);
            }
            DebugConsole(line);
        }

        /// <summary>
        /// Writes to the error stream and the debug output only; the line is not kept.
        /// </summary>
        public void DebugConsole(string text)
        {
            Console.Error.WriteLine(text);
            System.Diagnostics.Debug.WriteLine(text);
        }

        public void Exception(Exception ex, string text = "")
        {
            WriteLine("EXCEPTION " + text + ": " + ex);
        }

        public void UnhandledException(Exception ex)
        {
            WriteLine("UNHANDLED EXCEPTION: " + ex);
        }

        /// <summary>
        /// Returns a copy of the last count lines, oldest first.
        /// </summary>
        public List<string> GetCurrentLoglines(int count)
        {
            lock (lines)
            {
                var start = Math.Max(0, lines.Count - count);
                return lines.GetRange(start, lines.Count - start);
            }
        }
    }
}

// Stand-in for the phone: runs the app and its text screen; commands come on standard input, screens go to standard output, the log to standard error.
using System;
using System.IO;

namespace DeviceStandIn
{
	static class Program
	{
		static void Main()
		{
			var screen = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
			Console.SetOut(Console.Error);
			TextScreen.Start();
			screen.Write(TextScreen.Render());
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				screen.Write(TextScreen.Execute(line));
		}
	}
}

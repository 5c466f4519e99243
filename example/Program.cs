using System;

namespace Example
{
	/// <summary>
	/// Plays the host's part: builds the scenes and prefabs, runs frames, reads one command a line from
	/// standard input and prints the screen after each. Start options: --tablet (a 4:3 screen),
	/// --landscape (the device held sideways).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool tablet = Array.IndexOf(args, "--tablet") >= 0;
			bool landscape = Array.IndexOf(args, "--landscape") >= 0;
			Host host = new Host(tablet, landscape);
			Console.WriteLine(host.Screen());
			string line;
			while ((line = Console.ReadLine()) != null) {
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) {
					continue;
				}
				Console.WriteLine("> " + line);
				if (line == "quit") {
					break;
				}
				try {
					Console.WriteLine(host.Do(line));
				}
				catch (ArgumentException e) {
					Console.WriteLine("? " + e.Message);
				}
			}
			return 0;
		}
	}
}

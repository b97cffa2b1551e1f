// Starts the game in the console: reads commands from standard input, one a line, and prints what
// changed on the screen after each. Settings: see HostSettings (command line or environment).
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		GameHost host = new GameHost(HostSettings.FromCommandLine(args));
		Console.Write(host.Changes());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Console.Write(host.Command(line));
		}
	}
}

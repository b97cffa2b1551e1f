// Starts the score server stand-in: port from --port / SCORE_SERVER_PORT (8642), key from --key / SCORE_SERVER_KEY ("devkey").
using System;
using System.Threading;

public static class Program {
	public static int Main(string[] args) {
		string port = Environment.GetEnvironmentVariable("SCORE_SERVER_PORT"), key = Environment.GetEnvironmentVariable("SCORE_SERVER_KEY");
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--port") port = args[++i];
			else if (args[i] == "--key") key = args[++i];
		}
		int portNumber = 8642;
		if (!string.IsNullOrEmpty(port) && (!int.TryParse(port, out portNumber) || portNumber < 0 || portNumber > 65535)) {
			Console.Error.WriteLine("ScoreServer: bad port '" + port + "'");
			return 2;
		}
		ScoreServer server = new ScoreServer(portNumber, string.IsNullOrEmpty(key) ? "devkey" : key);
		server.Start();
		Console.WriteLine("ScoreServer listening on " + server.Url);
		ManualResetEvent done = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		new Thread(() => { while (Console.In.ReadLine() != null) {} done.Set(); }) { IsBackground = true }.Start();
		done.WaitOne();
		server.Stop();
		return 0;
	}
}

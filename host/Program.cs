using System;
using System.IO;
using System.Text;

namespace Host {
	// The start: settings from the command line, the game started on them, then one prompt command a line.
	public static class Program {
		public static int Main(string[] args) {
			Settings s;
			try { s = Settings.Parse(args); }
			catch (Exception e) when (e is ArgumentException || e is FormatException) { Console.Error.WriteLine(e.Message); Console.Error.WriteLine(Settings.Usage); return 2; }
			Console.OutputEncoding = Encoding.UTF8;
			var stdout = Console.Out;   // the game captures Console.Out while it runs
			using (var game = new Game()) {
				string shown = game.Start(s);
				// the stand-in's address, for a second run's --server (moving a save between two data folders)
				if (s.Server == null) stdout.WriteLine("** cloud-save server " + Data.URL_PHP + " (another run reaches it with --server)");
				stdout.Write(shown);
				stdout.Flush();
				while (!game.QuitRequested) {
					if (!Console.IsInputRedirected) stdout.Write("> ");   // a person types: a prompt
					stdout.Flush();
					string line = Console.ReadLine();
					if (line == null) break;
					stdout.Write(game.Run(line));
				}
				stdout.Flush();
			}
			return 0;
		}
	}

	public class Settings {
		public string Data = "./playdata";
		public string Platform;     // RuntimePlatform name; null = this desktop's
		public int? Seed;
		public string Server;       // cloud-save URL; null = start the stand-in server here
		public bool Log = true;     // Debug.Log to standard error

		public const string Usage = "options: --data DIR  --platform NAME (e.g. Android)  --seed N  --server URL  --quiet";

		public static Settings Parse(string[] args) {
			var s = new Settings();
			for (int i = 0; i < args.Length; i++) {
				string a = args[i];
				if (a == "--quiet") { s.Log = false; continue; }
				if (i + 1 >= args.Length) throw new ArgumentException("missing value for " + a);
				string v = args[++i];
				switch (a) {
					case "--data": s.Data = v; break;
					case "--platform":
						if (!Enum.TryParse<UnityEngine.RuntimePlatform>(v, true, out _)) throw new ArgumentException("no platform " + v);
						s.Platform = v; break;
					case "--seed": s.Seed = int.Parse(v); break;
					case "--server": s.Server = v; break;
					default: throw new ArgumentException("unknown option " + a);
				}
			}
			return s;
		}
	}
}

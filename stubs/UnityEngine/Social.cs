// Stands in for Unity's Social API (UnityEngine.Social; ILocalUser/ISocialPlatform of UnityEngine.SocialPlatforms) and
// its default platform. No network: sign-in succeeds at once (callback runs inside Authenticate), reported scores are
// kept per leaderboard (the best, i.e. highest, one; reporting before sign-in fails) and ShowLeaderboardUI prints them
// to stdout as "Leaderboard: <id> <score>". Kept for the whole process (like a real account), not cleared by EngineHost.Reset.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
	}

	public class Local : ISocialPlatform, ILocalUser {
		readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback) {
			authenticated = true;
			if (callback != null) callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback) {
			bool ok = authenticated && board != null;
			if (ok && (!_scores.TryGetValue(board, out long old) || score > old)) _scores[board] = score;
			Debug.Log("Social.ReportScore " + board + " " + score + (ok ? "" : " failed (not signed in)"));
			if (callback != null) callback(ok);
		}

		public void ShowLeaderboardUI() {
			if (_scores.Count == 0) Console.WriteLine("Leaderboard: (no scores)");
			foreach (var kv in _scores) Console.WriteLine("Leaderboard: " + kv.Key + " " + kv.Value);
		}
	}
}

namespace UnityEngine {
	public static class Social {
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

// Stands in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): configuration and activation
// only; once activated, Social.Active is this platform, which behaves as the local Social stand-in (UnityEngine/Social.cs).
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
		public class Builder {
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames {
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : Local {
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static void InitializeInstance(PlayGamesClientConfiguration config) { }
		public static PlayGamesPlatform Activate() {
			Social.Active = Instance;
			return Instance;
		}
	}
}

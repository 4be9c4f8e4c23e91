// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): activates as the social platform but never signs in; auth codes and ids are empty.
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		readonly ILocalUser user = new SignedOutUser();
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static bool DebugLogEnabled { get; set; }
		public PlayGamesClientConfiguration Configuration { get; private set; }
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance.Configuration = configuration; }
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
		public ILocalUser localUser { get { return user; } }
		public string GetServerAuthCode() { return ""; }
		public string GetUserId() { return ""; }
		public string GetUserDisplayName() { return ""; }
	}
}

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public string[] Scopes { get; private set; }
		public bool IsRequestingAuthCode { get; private set; }

		public class Builder
		{
			readonly List<string> scopes = new List<string>();
			bool authCode;
			public Builder AddOauthScope(string scope) { scopes.Add(scope); return this; }
			/// <summary>
			/// forceRefresh is ignored in this stub, whereas the real builder keeps it in the
			/// configuration it builds.
			/// </summary>
			public Builder RequestServerAuthCode(bool forceRefresh) { authCode = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { Scopes = scopes.ToArray(), IsRequestingAuthCode = authCode }; }
		}
	}
}

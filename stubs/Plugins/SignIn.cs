// Stand-in for the Google Play Games sign-in plug-in and the engine's Social API. Authenticate signs
// in a local account whose e-mail comes from the setting STUB_EMAIL, and fails while it is empty.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; }
		/// <summary>
		/// Active stays null until PlayGamesPlatform.Activate runs, so this throws before then,
		/// whereas the engine's Social starts with a default platform.
		/// </summary>
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string Email { get { return authenticated ? Environment.GetEnvironmentVariable("STUB_EMAIL") : string.Empty; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STUB_EMAIL"));
			UnityEngine.Debug.Log("[Sign-in] " + (authenticated ? "signed in as " + Email : "failed: no account"));
			callback(authenticated);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		/// <summary>Progress reported per achievement id.</summary>
		public readonly Dictionary<string, double> reported = new Dictionary<string, double>();
		private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

		public ILocalUser localUser { get { return user; } }
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }
		public static void Activate() { UnityEngine.Social.Active = Instance; }
		public bool IsAuthenticated() { return user.authenticated; }

		/// <summary>
		/// Always reports success, without checking the id or whether anyone is signed in.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reported[achievementID] = progress;
			callback(true);
		}
	}
}

// Stand-in for Unity's Social API (game services sign-in and leaderboards): sign-in is always refused, score reports fail.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
					callback(false);
			}
		}

		static readonly ILocalUser user = new LocalUser();
		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social ShowLeaderboardUI");
		}
	}
}

// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds, app events are recorded and printed, log-in and share answer cancelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }

	class CancelledResult : ILoginResult, IShareResult
	{
		public string Error { get { return null; } }
		public bool Cancelled { get { return true; } }
	}

	public class LoggedAppEvent
	{
		public string Name;
		public Dictionary<string, object> Parameters;
	}

	public static class FB
	{
		// Every app event logged in this run, in order.
		public static readonly List<LoggedAppEvent> LoggedEvents = new List<LoggedAppEvent>();

		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			UnityEngine.Debug.Log("FB ActivateApp");
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			LoggedEvents.Add(new LoggedAppEvent { Name = logEvent, Parameters = parameters ?? new Dictionary<string, object>() });
			string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			UnityEngine.Debug.Log("FB event " + logEvent + " {" + args + "}");
		}

		/// <summary>
		/// This stub answers every log-in at once with a cancelled result and no error, without
		/// showing anything. The Facebook SDK asks the user and reports their answer.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
				callback(new CancelledResult());
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			UnityEngine.Debug.Log("FB share " + contentURL);
			if (callback != null)
				callback(new CancelledResult());
		}
	}
}

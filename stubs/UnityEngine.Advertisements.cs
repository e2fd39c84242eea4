// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialized, Show reports Finished; tests may change both.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		// Test knobs: TestReady = false makes IsReady answer false; TestResult is what Show reports.
		public static bool TestReady = true;
		public static ShowResult TestResult = ShowResult.Finished;

		public static bool isInitialized { get; private set; }
		public static bool isShowing { get { return false; } }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady()
		{
			return isInitialized && TestReady;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("UNITY ADS SHOW " + placementId + ": " + TestResult);
			if (options != null && options.resultCallback != null)
				options.resultCallback(TestResult);
		}
	}
}

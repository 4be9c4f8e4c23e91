// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): accepts the events and sends or keeps nothing (no logging either, so an error event raised from a log line cannot loop).
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity { Undefined = 0, Debug = 1, Info = 2, Warning = 3, Error = 4, Critical = 5 }
	public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

	public static class GameAnalytics
	{
		public static void SetCustomId(string customId) { }
		public static void NewDesignEvent(string eventName) { }
		public static void NewDesignEvent(string eventName, float eventValue) { }
		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) { }
		public static void NewErrorEvent(GAErrorSeverity severity, string message) { }
		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) { }
	}
}

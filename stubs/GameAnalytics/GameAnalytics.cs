// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): keeps the custom id and each event it is given, in the order
// given, and sends nothing. Each event is written to the console (its kind and values), as the SDK's verbose logging does; not
// through the engine's log, so an error event raised from a log line cannot loop.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity { Undefined = 0, Debug = 1, Info = 2, Warning = 3, Error = 4, Critical = 5 }
	public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

	public static class GameAnalytics
	{
		/// <summary>The custom user id set last.</summary>
		public static string CustomId { get; private set; }

		/// <summary>The events given, each as its kind followed by its arguments ("design", name[, value]; "error", severity, message...).</summary>
		public static readonly List<object[]> Events = new List<object[]>();

		/// <summary>
		/// Nothing is validated here. The SDK drops events whose ids or values fail its checks.
		/// </summary>
		static void Add(object[] e)
		{
			Events.Add(e);
			Console.WriteLine("GameAnalytics: " + string.Join(" ", e));
		}

		public static void SetCustomId(string customId) { CustomId = customId; }
		public static void NewDesignEvent(string eventName) { Add(new object[] { "design", eventName }); }
		public static void NewDesignEvent(string eventName, float eventValue) { Add(new object[] { "design", eventName, eventValue }); }
		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) { Add(new object[] { "resource", flowType, currency, amount, itemType, itemId }); }
		public static void NewErrorEvent(GAErrorSeverity severity, string message) { Add(new object[] { "error", severity, message }); }
		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) { Add(new object[] { "business", currency, amount, itemType, itemId, cartType }); }
	}
}

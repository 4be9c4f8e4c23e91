using PL;
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace RalneVia.DJLogging{
/// <summary>
/// Primary utility for logging things
/// </summary>
public static class DJLog{
	/// <summary>
	/// Callback that can add a logger
	/// </summary>
	public static Func<GameObject, LogReceiver> AttachLogger;

	/// <summary>
	/// Current logger
	/// </summary>
	private static LogReceiver logger;

	/// <summary>
	/// Built on first use from AttachLogger(null), so AttachLogger must be set before anything
	/// logs. The result is cached, so reassigning AttachLogger afterwards has no effect.
	/// </summary>
	private static LogReceiver Logger{
		get{
			if(logger == null){
				logger = AttachLogger(null);
			}
			return logger;
		}
	}

	#region Log Methods
	/// <summary>
	/// Log a string with Levels.Info, and log all extra objects in <> braces at the end
	/// </summary>
	public static void LogInfoAll(object log, params object[] logs){
		// Example: LogInfoAll("hit", 3, "x") logs "hit <3> <x>". The message itself is not
		// %-formatted.
		Logger.Log(Levels.Info, LogFormatter.Log(log, " ", LogFormatter.LogAll(logs)));
	}

	/// <summary>
	/// Log all objects as a list of (x, y) pairs
	/// </summary>
	public static void LogInfoPairs(params object[] logs){
		// Example: LogInfoPairs("a", 1, "b") logs "(a, 1) (b)". An odd count leaves the last item
		// alone in its brackets.
		Logger.Log(Levels.Info, LogFormatter.LogPairs(logs));
	}

	/// <summary>
	/// Log a message with Levels.Info
	/// </summary>
	public static void LogInfo(object log, params object[] logs){
		// Only a string message gets % substitution. Any other object is logged by its string
		// form, and the extra arguments are ignored.
		Logger.Log(Levels.Info, LogFormatter.Format(log, logs));
	}

	/// <summary>
	/// Log a string with Levels.Notice, and log all extra objects in <> braces at the end
	/// </summary>
	public static void LogNoticeAll(object log, params object[] logs){
		Logger.Log(Levels.Notice, LogFormatter.Log(log, " ", LogFormatter.LogAll(logs)));
	}

	/// <summary>
	/// Log all objects as a list of (x, y) pairs
	/// </summary>
	public static void LogNoticePairs(params object[] logs){
		Logger.Log(Levels.Notice, LogFormatter.LogPairs(logs));
	}

	/// <summary>
	/// Log a message with Levels.Notice
	/// </summary>
	public static void LogNotice(object log, params object[] logs){
		Logger.Log(Levels.Notice, LogFormatter.Format(log, logs));
	}

	/// <summary>
	/// Log a string with Levels.Debug, and log all extra objects in <> braces at the end
	/// </summary>
	public static void LogDebugAll(object log, params object[] logs){
		Logger.Log(Levels.Debug, LogFormatter.Log(log, " ", LogFormatter.LogAll(logs)));
	}

	/// <summary>
	/// Log all objects as a list of (x, y) pairs
	/// </summary>
	public static void LogDebugPairs(params object[] logs){
		Logger.Log(Levels.Debug, LogFormatter.LogPairs(logs));
	}

	/// <summary>
	/// Log a message with Levels.Debug
	/// </summary>
	public static void LogDebug(object log, params object[] logs){
		Logger.Log(Levels.Debug, LogFormatter.Format(log, logs));
	}

	/// <summary>
	/// Log a message with Levels.Trace
	/// </summary>
	public static void LogTraceAll(object log, params object[] logs){
		Logger.Log(Levels.Trace, LogFormatter.Log(log, " ", LogFormatter.LogAll(logs)));
	}

	/// <summary>
	/// Log all objects as a list of (x, y) pairs
	/// </summary>
	public static void LogTracePairs(params object[] logs){
		Logger.Log(Levels.Trace, LogFormatter.LogPairs(logs));
	}

	/// <summary>
	/// Log a message with Levels.Trace
	/// </summary>
	public static void LogTrace(object log, params object[] logs){
		Logger.Log(Levels.Trace, LogFormatter.Format(log, logs));
	}

	/// <summary>
	/// Log a message with Levels.Error, and log all extra objects in <> braces at the end
	/// </summary>
	public static void LogErrorAll(object log, params object[] logs){
		Logger.Log(Levels.Error, LogFormatter.Log(log, " ", LogFormatter.LogAll(logs)));
	}

	/// <summary>
	/// Log all objects as a list of (x, y) pairs
	/// </summary>
	public static void LogErrorPairs(params object[] logs){
		Logger.Log(Levels.Error, LogFormatter.LogPairs(logs));
	}

	/// <summary>
	/// Log a message with Levels.Error
	/// </summary>
	public static void LogError(object log, params object[] logs){
		Logger.Log(Levels.Error, LogFormatter.Format(log, logs));
	}

	/// <summary>
	/// Log a message with Levels.Warn, and log all extra objects in <> braces at the end
	/// </summary>
	public static void LogWarningAll(object log, params object[] logs){
		Logger.Log(Levels.Warn, LogFormatter.Log(log, " ", LogFormatter.LogAll(logs)));
	}

	/// <summary>
	/// Log all objects as a list of (x, y) pairs
	/// </summary>
	public static void LogWarningPairs(params object[] logs){
		Logger.Log(Levels.Warn, LogFormatter.LogPairs(logs));
	}

	/// <summary>
	/// Log a message with Levels.Warning
	/// </summary>
	public static void LogWarning(object log, params object[] logs){
		Logger.Log(Levels.Warn, LogFormatter.Format(log, logs));
	}

	/// <summary>
	/// Log something with Levels.Info
	/// This is like LogInfo but can be easily searched for
	/// </summary>
	public static void Print(object log, params object[] logs){
		// The prefix is joined to the message before formatting, so it always appears. The message
		// is still logged at Info, not Debug.
		Logger.Log(Levels.Info, LogFormatter.Format("[DEBUG] " + log, logs));
	}

	/// <summary>
	/// Log something with any log level
	/// </summary>
	public static void Log(Levels level, object log, params object[] logs){
		// Any level can be passed here, including All and Off, and it goes straight to the
		// receiver.
		Logger.Log(level, LogFormatter.Format(log, logs));
	}
	#endregion

	/// <summary>
	/// Assert that a field is not null or false
	/// Throws an exception when triggered
	/// </summary>
	public static void Assert(bool assertion, string message = null){
		if(!assertion){
			// A null message is passed through to the AssertionException unchanged.
			throw new AssertionException(message, null);
		}
	}

	/// <summary>
	/// Assert that a field is not null or false
	/// Throws an exception when triggered
	/// </summary>
	public static void Assert(bool assertion, object message, params object[] replace){
		if(!assertion){
			// Formatting happens only when the assertion fails, so a passing check never builds
			// the message.
			throw new AssertionException(LogFormatter.Format(message, replace), null);
		}
	}
}

}//End namespace RalneVia.DJLogging

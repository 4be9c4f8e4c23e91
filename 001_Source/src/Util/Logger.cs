/*
 * Routes log messages to handler delegates set by the host and offers an assertion that logs and
 * then throws.
 */
using System;

namespace HeliumMetagame.Util
{
    public static class Logger
    {
        public static Action<string> EvtLogInfo;
        public static Action<string> EvtLogWarning;
        public static Action<string> EvtLogError;
        public static Action<string, Exception> EvtLogException;

        /// <summary>
        /// The message reaches only the error log; the thrown exception always says ASSERTION
        /// FAILED.
        /// </summary>
        public static void Assert(bool cond, string message = "")
        {
            if (!cond)
            {
                LogError("ASSERTION FAILED: " + message);
                throw new Exception("ASSERTION FAILED");
            }
        }

        public static void LogInfo(string str)
        {
            // The handler is invoked directly, so EvtLogInfo must be assigned first, and the other
            // log methods need their handlers set in the same way.
            EvtLogInfo.Invoke(str);
        }

        public static void LogWarning(string str)
        {
            EvtLogWarning.Invoke(str);
        }

        public static void LogError(string str)
        {
            EvtLogError.Invoke(str);
        }
        public static void LogException(string msg, Exception exc)
        {
            EvtLogException.Invoke(msg, exc);
        }
    }
}

/*
 * Finds the value after a "-key" token in the program's arguments; Get builds on TryGet and throws
 * only when a required key is absent.
 */
using System;

namespace Assets.Plugins
{
	/// <summary>
	/// Reads "-key value" pairs from the command line the program was started with.
	/// </summary>
	public static class CommandLineArgs
	{
		static string[] Args
		{
			get
			{
				string[] args = UnityEngine.Application.commandLine;
				// Uses the process's own arguments when Unity's list is null or empty.
				return args != null && args.Length > 0 ? args : Environment.GetCommandLineArgs();
			}
		}

		public static bool TryGet(string key, out string value)
		{
			string[] args = Args;
			// The loop stops one short of the end, so a trailing "-key" with no value counts as
			// missing; the first match wins.
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "-" + key)
				{
					value = args[i + 1];
					return true;
				}
			}
			value = null;
			return false;
		}

		public static string Get(string key, bool required)
		{
			string value;
			if (!TryGet(key, out value) && required)
			{
				throw new ArgumentException("Missing command line argument -" + key);
			}
			return value;
		}
	}
}

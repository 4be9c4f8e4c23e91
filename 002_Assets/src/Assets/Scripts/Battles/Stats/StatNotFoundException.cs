/*
 * Exception for a stat missing from a container; the message includes the stat's name and the
 * container's ToString.
 */
using System;

namespace Assets.Scripts.Battles.Stats
{
	public class StatNotFoundException : Exception
	{
		public StatNotFoundException(Stat stat, object container) : base(Format(stat, container))
		{
		}

		private static string Format(Stat stat, object container)
		{
			// A null stat is printed as NULL instead of throwing while the message is built.
			return string.Format("Unable to find stat {0} on {1}", !(stat == null) ? stat.name : "NULL", container);
		}
	}
}

/*
 * Holds one owner's stat values keyed by Stat, optionally layered over a parent collection. At
 * construction, each defined stat either overrides the parent's value for that stat or starts as a
 * standalone value. Stats that are not defined locally are created lazily on Get, as local values
 * that follow the parent's value. Destroy releases every held value, which detaches each one from
 * its parent's change event.
 */
using System.Collections.Generic;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.Battles.Stats
{
	public class StatCollection
	{
		private readonly StatCollection parent;
		private readonly Dictionary<Stat, StatValue> stats;

		public StatCollection(Dictionary<string, float> definitions, StatCollection parent) : this(StringToStat(definitions), parent)
		{
		}

		/// <summary>
		/// When the parent has the stat, the new value replaces the parent's base but still counts
		/// the parent's modifications. Otherwise it starts standalone with the given number.
		/// </summary>
		public StatCollection(Dictionary<Stat, float> definitions, StatCollection parent)
		{
			this.parent = parent;

			stats = new Dictionary<Stat, StatValue>();

			// Convert that collection of base stat values into a collection of stats
			foreach (KeyValuePair<Stat, float> pair in definitions)
			{
				StatValue statValue;
				StatValue parentsStat = null;
				if (parent != null)
				{
					parentsStat = parent.Get(pair.Key);
				}
				if (parentsStat != null)
				{
					statValue = new StatValue(parentsStat, pair.Value);
				}
				else
				{
					statValue = new StatValue(pair.Key, pair.Value);
				}

				stats[pair.Key] = statValue;
			}
		}

		/// <summary>
		/// Copies only each given value's current number into a fresh standalone StatValue, so
		/// later changes to the source values are not followed. The parent is stored for Get
		/// fallbacks only.
		/// </summary>
		public StatCollection(Dictionary<Stat, StatValue> definitions, StatCollection parent)
		{
			this.parent = parent;

			// Convert that collection of base stat values into a collection of stats
			stats = new Dictionary<Stat, StatValue>();
			foreach (KeyValuePair<Stat, StatValue> pair in definitions)
			{
				stats[pair.Key] = new StatValue(pair.Key, pair.Value.Value);
			}
		}

		public Dictionary<Stat, StatValue> Stats => stats;

		/// <summary>
		/// Resolves names through the registry singleton. An unknown name throws from GetStat,
		/// naming this constructor as the context.
		/// </summary>
		private static Dictionary<Stat, float> StringToStat(Dictionary<string, float> definitions)
		{
			var registry = Singletons.ExternalMainInstance.Get<StatRegistry>();
			var dict = new Dictionary<Stat, float>();
			foreach (var statPair in definitions)
			{
				Stat stat = registry.GetStat(statPair.Key, "StatCollection .ctor");
				dict[stat] = statPair.Value;
			}
			return dict;
		}

		/// <summary>
		/// The parent lookup recurses up the chain, so a grandparent's stat is found too. The
		/// following value is cached, so modifications added here stay local and repeated Gets
		/// return the same object. Returns null when no collection in the chain has the stat.
		/// </summary>
		public StatValue Get(Stat stat)
		{
			StatValue statValue;
			if(stats.TryGetValue(stat, out statValue))
			{
				return statValue;
			}

			if(parent == null)
			{
				return null;
			}

			StatValue parentStatValue = parent.Get(stat);
			if(parentStatValue == null)
			{
				return null;
			}

			// Create a local value that follows the parent's value
			statValue = new StatValue(parentStatValue);
			stats[stat] = statValue;

			return statValue;
		}

		public void Destroy()
		{
			foreach(var pair in stats)
			{
				pair.Value.Destroy();
			}
		}
	}
}

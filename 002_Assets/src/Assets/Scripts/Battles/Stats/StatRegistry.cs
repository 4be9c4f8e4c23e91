/*
 * On Awake, this singleton loads every Stat asset under the configured Resources folder and
 * indexes each one by its asset name. A later asset with a duplicate name replaces the earlier
 * one. The object survives scene loads.
 */
using System;
using System.Collections.Generic;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using Assets.Scripts.Battles.Players;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.Battles.Stats
{
	public class StatRegistry : DJBehaviour, Singleton
	{
		[SerializeField]
		private string folder;
		private Dictionary<string, Stat> stats;

		protected override void Awake()
		{
			base.Awake();

			// Find all the stats definitions.
			stats = new Dictionary<string, Stat>();
			var allStats = Resources.LoadAll<Stat>(folder);
			foreach (var stat in allStats)
			{
				stats[stat.name] = stat;
			}
			Singletons.Register(this);
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Throws if called before Awake has filled the table. An unknown name also throws, and
		/// that message reports the registered count and the caller's context.
		/// </summary>
		public Stat GetStat(string statName, string context = "")
		{
			if (stats == null)
			{
				throw new Exception("Stats not loaded!");
			}
			Stat stat;
			if (stats.TryGetValue(statName, out stat))
			{
				return stat;
			}
			throw new Exception(string.Format("No stat registered under name '{0}'. There are currently {1} stats registered. Context: {2}", statName, stats.Count, context));
		}
	}
}

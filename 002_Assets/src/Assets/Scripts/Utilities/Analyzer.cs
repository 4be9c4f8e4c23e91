/*
 * Base for analytics components that work only on the network server and only when the current
 * game mode enables analytics. Awake finds the T subject and InfoStats, then waits on two identity
 * sources, the PlayerID and EntityReference components. A shared counter tracks how many sources
 * are still pending, and the subclass's Setup runs once both IDs have arrived or their components
 * are absent.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Developer.Info;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities
{
	public abstract class Analyzer<T> : DJBehaviour where T : Behaviour
	{
		private int dependencies;

		protected T Subject { get; private set; }
		protected InfoStats Stats { get; private set; }

		protected string PlayerID { get; private set; }
		protected string EntityID { get; private set; }

		/// <summary>
		/// Sealed so that subclasses start their work in Setup. On clients, or with analytics off,
		/// it returns before base.Awake and leaves every property null.
		/// </summary>
		protected sealed override void Awake()
		{
			if (!NetworkServer.active)
			{
				return;
			}

			var gameMode = Singletons.Get<GameModeSync>();
			if (!gameMode.GameMode.EnabledAnalytics)
			{
				return;
			}

			base.Awake();

			Subject = GetComponent<T>();

			if (!Subject)
			{
				throw new AnalyzerException(this, "Can't find subject!");
			}

			Stats = Singletons.TryGet<InfoStats>();

			if (!Stats)
			{
				if (NetworkServer.active)
				{
					return;
				}
				throw new AnalyzerException(this, "Can't load stats!");
			}

			// One count for each AddDependency call below, so the number must change whenever a
			// dependency is added or removed.
			dependencies = 2;

			AddDependency<PlayerID>(pid =>
			{
				pid.OnPlayerEntrySet.Event += entry =>
				{
					PlayerID = entry.PlayFabId;
					DependencyMet();
				};
			});

			AddDependency<EntityReference>(eid =>
			{
				eid.OnDataSet.Event += d =>
				{
					EntityID = d.ID;
					DependencyMet();
				};
			});
		}

		private void AddDependency<TD>(System.Action<TD> setter) where TD : Component
		{
			var component = GetComponent<TD>();

			if (!component)
			{
				DependencyMet();
				return;
			}
			setter(component);
		}

		private void DependencyMet()
		{
			// Setup runs only on the step from 1 to 0. A second event after that drives the count
			// to -1 and does not run Setup again.
			dependencies--;

			if (dependencies == 0)
			{
				Setup();
			}
		}

		protected abstract void Setup();

		private class AnalyzerException : System.Exception
		{
			public AnalyzerException(Behaviour analyzer, string message) :
				base("Analyzer: " + analyzer.GetType().FullName
					+ " On " + analyzer.gameObject.name + ", " + message) { }
		}
	}
}

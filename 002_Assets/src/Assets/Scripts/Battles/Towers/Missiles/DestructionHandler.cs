/*
 * Single destruction path for a missile: it runs the reactAlways list, then either the
 * uninterrupted or the interrupted list depending on doReactions, and finally removes the object.
 * During a MissileDrawer preview nothing is destroyed; instead the drawer's ShouldContinue flag is
 * cleared, which ends the simulation loop. Outside simulation, calls after the object has been
 * deactivated or disabled are ignored.
 */
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class DestructionHandler : DJNetworkBehaviour
	{
		[SerializeField, FormerlySerializedAs("onDestruction"), Tooltip("These are only ran if MissileDestroy() is called with doReactions == true. For things like spawning the exit portal or spawning the 3 missiles for the MultiTurret.")] private MissileReaction[] reactIfNotInterrupted;
		[SerializeField, FormerlySerializedAs("forceReactions"), Tooltip("These are called regardless of MissileDestroy()'s 'doReactions' parameter. For things like screenshake or d2d.")] private MissileReaction[] reactAlways;
		[SerializeField, FormerlySerializedAs("onlyIfDoReactionsIsFalse"), Tooltip("These are only ran if MissileDestroy() is called with doReactions == false. For things like having a different hit marker if our missile got interrupted.")] private MissileReaction[] reactIfInterrupted;
		
		[OptionalRef] private MissileDrawer drawer;

		public void MissileDestroy(RaycastHit2D hit, bool doReactions = true)
		{
			// The drawer is optional; without one the missile is always treated as live.
			var simulating = drawer != null && drawer.Simulating;
			if (!simulating)
			{
				// Sanity return, just so we avoid double destroying
				if (!gameObject.activeSelf
				    || !gameObject.activeInHierarchy
				    || !enabled)
				{
					return;
				}
			}
			else
			{
				// Within one simulation, a second destruction is ignored once ShouldContinue is
				// already false.
				if (!drawer.ShouldContinue)
				{
					return;
				}
			}

			foreach (var reaction in reactAlways)
			{
				if (reaction == null)
				{
					LogError("%.MissileDestruction has a null object in it's `reactAlways` field! Fix it!", gameObject.name);
				}
				else
				{
					reaction.TryReact(hit);
				}
			}

			if (doReactions)
			{
				foreach (var reaction in reactIfNotInterrupted)
				{
					if (reaction == null)
					{
						LogError("%.MissileDestruction has a null object in it's `reactIfNotInterrupted` field! Fix it!", gameObject.name);
					}
					else
					{
						reaction.TryReact(hit);
					}
				}
			}
			else
			{
				foreach (var reaction in reactIfInterrupted)
				{
					if (reaction == null)
					{
						LogError("%.MissileDestruction has a null object in it's `reactIfInterrupted` field! Fix it!", gameObject.name);
					}
					else
					{
						reaction.TryReact(hit);
					}
				}
			}

			if (!simulating)
			{
				if (NetworkServer.active)
				{
					// Only the server destroys the object over the network, after a one-second
					// delay; every peer deactivates it right away below.
					Singletons.Get<TimerUtility>().SetTimer(1f, () => NetworkServer.Destroy(gameObject));
				}

				// Detach our detachables!
				var detachables = gameObject.GetComponentsInChildren<Detachable>();
				// Detaching must happen before SetActive(false), because GetComponentsInChildren
				// without includeInactive would no longer find children once they are inactive.
				foreach (var d in detachables)
				{
					d.Detach();
				}

				gameObject.SetActive(false);
			}
			else
			{
				// Clearing this flag stops the loop in MissileDrawer.Simulate after the current
				// step.
				drawer.ShouldContinue = false;
			}
		}
	}
}

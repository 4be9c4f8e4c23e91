/*
 * Adds up the healing reported by the HealReaction of each entity spawned by the SpawnAbility
 * subject. When the owner dies, it sends a "Healer Death" custom analytics event with the lobby
 * id, the player and the total.
 */
namespace Assets.Scripts.Battles.Entities.Healths
{
	using UnityEngine.Analytics;
	using Missiles;
	using PlayFab;
	using Towers.Abilities;
	using Utilities;
	using System.Collections.Generic;
	using UnityEngine;

	public class HealingAnalytics : Analyzer<SpawnAbility>
	{
		protected override void Setup()
		{
			// Both closures capture this local, so the spawn handlers add to the same total that
			// the death handler reports.
			float totalHeal = 0;

			Health ownerHealth = GetComponent<Health>();

			PlayFabServerSettings serverSettings = PlayFabServerSettings.Instance;

			Subject.OnSpawn.Add( entity =>
			{
				HealReaction healReaction = entity.GetComponent<HealReaction>();
				healReaction.OnHealEvt += healAmount =>
				{
					totalHeal += healAmount;
				};
			} );

			ownerHealth.OnDeath.Add( () =>
			{
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add( "session id", serverSettings.LobbyId );
				data.Add( "player", PlayerID );
				data.Add( "total healing", totalHeal );

				Analytics.CustomEvent( "Healer Death", data );
			} );
		}
	}
}

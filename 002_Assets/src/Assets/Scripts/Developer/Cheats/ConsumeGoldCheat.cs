/*
 * Server-side cheat that makes the referenced player consume consumeAmount of currency, 1 unless
 * set in the inspector.
 */
namespace Assets.Scripts.Developer.Cheats {

	using Assets.Scripts.Utilities.ComponentFiltering;
	using Assets.Scripts.Battles.Players;
	using RalneVia;
	using UnityEngine;

	[DeveloperCheatTag]
	public class ConsumeGoldCheat : CheatBase {


		[SerializeField]
		int consumeAmount = 1;

		protected override void Activate() {

			Player.Player.GetComponent<PlayerCurrency>().Consume(consumeAmount);

		}

	}
}

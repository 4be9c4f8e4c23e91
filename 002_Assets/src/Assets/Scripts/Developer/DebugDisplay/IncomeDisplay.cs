/*
 * Shows the local player's currency increment each frame, or "n/a" without one.
 */
namespace Assets.Scripts.Developer.DebugDisplay {

	using Assets.Scripts.Battles.Players;
	using RalneVia;
	using UnityEngine;

	public class IncomeDisplay : FormatDisplay {

		SyncCurrency currency;

		void OnEnable() {
			// Looked up only on enable, so a player registered later is seen only after
			// re-enabling.
			if (Singletons.IsRegistered<LocalPlayer>()) {

				LocalPlayer player = Singletons.Get<LocalPlayer>();

				currency = player.GetComponent<SyncCurrency>();

			}
		}

		void Update() {
			if (currency != null) {
				SetFormatText(currency.Increment.ToString());
			} else {
				SetFormatText("n/a");
			}
		}
	}
}

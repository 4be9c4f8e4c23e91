/*
 * At every match start, sends a "Towers Selected" analytics event for this analyzer's player, with
 * the lobby id and each tower of the player's selected deck. Tower keys are 1-based positions as
 * strings, so a three-tower deck adds "1", "2" and "3".
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using HeliumMetagame.DataModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;

namespace Assets.Scripts.Metagame.Selection
{
	public class EntitySelectionAnalytics : Analyzer<PlayerID>
	{
		protected override void Setup()
		{
			// These are fetched once in Setup. Player data is read fresh at each match start.
			GameLifeCycle lifeCycle = Singletons.Get<GameLifeCycle>();
			PlayFabServerSettings serverSettings = PlayFabServerSettings.Instance;

			lifeCycle.OnMatchStart.Event += () =>
			{
				var analyticsData = new Dictionary<string, object>
				{
					{"session id", serverSettings.LobbyId },
				};

				PlayerData playerDeckInfo = Singletons.Get<PlayFabPlayers>().GetPlayer(PlayerID).Player.UserReadOnlyData;
				DString[] deck = playerDeckInfo.Decks.Value.Get(playerDeckInfo.SelectedDeck.Value.Value).All;

				int deckId = 1;

				foreach (DString tower in deck)
				{
					analyticsData.Add(deckId + "", tower.Value);
					++deckId;
				}

				Analytics.CustomEvent("Towers Selected", analyticsData);
			};
		}
	}
}

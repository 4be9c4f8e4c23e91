/*
 * Holds a player's entry and player object, each stored through a once-only holder with an event
 * fired on set. It resolves the player's data from the game data cache by the entry's PlayFab id.
 * The cache reference arrives asynchronously through a singleton dependency set up in Awake.
 */
using Assets.Scripts.Battles.BattleData;
using static Assets.Scripts.PlayFab.PlayFabPlayers;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players {
    [EntityDataTag]
	public class PlayerID : DJBehaviour {
		private OneTimeSet<PlayerEntry> playerEntry = new OneTimeSet<PlayerEntry>();
		public readonly OneTimeEvent<PlayerEntry> OnPlayerEntrySet = new OneTimeEvent<PlayerEntry>();
		public PlayerEntry PlayerEntry {
			get { return playerEntry.Value; }
			set {
				// Once a non-null entry is stored, later assignments are ignored, so only the
				// first one reaches OnPlayerEntrySet.
				if (playerEntry.Value != null) {
					return;
				}

				playerEntry.Value = value;
				OnPlayerEntrySet.Fire(playerEntry.Value);
			}
		}

		private OneTimeSet<GameObject> player = new OneTimeSet<GameObject>();
		public readonly OneTimeEvent<GameObject> OnPlayerObjectSet = new OneTimeEvent<GameObject>();
		private GameDataCache dataCache;
		public PlayerData PlayerData {
			get {
				// PlayerData needs both the cache, which is set by the Depend callback in Awake,
				// and a stored entry for ID.
				Assert(dataCache != null, "Tried to get PlayerData before DataCache was registered.");
				return dataCache.Players[ID];
			}
		}

		public string ID => PlayerEntry.PlayFabId;

		public GameObject Player {
			get {
				// On a client this returns the local player's object whatever was stored.
				// Elsewhere it returns the value the setter stored.
				if (NetworkClient.active) {
					return Singletons.Get<LocalPlayer>().gameObject;
				}

				return player.Value;
			}

			set {
				player.Value = value;
				OnPlayerObjectSet.Fire(player.Value);
			}
		}

		protected override void Awake() {
			base.Awake();
			Singletons.Depend<GameDataCache>(d => dataCache = d);
		}
	}
}

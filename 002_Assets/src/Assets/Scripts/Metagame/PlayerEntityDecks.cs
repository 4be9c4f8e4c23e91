/*
 * Builds and caches decks for each player, keyed by PlayFab id and then by entity id. Each deck
 * holds the EntityDB entries that are automatic or in the player's selected deck and that the
 * player owns. Decks are rebuilt when EntityDB reports loaded entities and, for the client player,
 * when the deck list or the selected deck changes. After each rebuild the player's own callback
 * fires, then OnDeckAltered.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.DataModels;

namespace Assets.Scripts.Metagame
{
    public class PlayerEntityDecks : DJBehaviour, Singleton
    {
        public Dictionary<string, Dictionary<string, Entity>> Decks { get; private set; }

        public Dictionary<string, System.Action> OnDeckChanged { get; private set; }

        /// <summary>
        /// Before LoadClient sets clientPlayerID, the key is null and this throws. After that it
        /// throws KeyNotFoundException until UpdateDeck has run for the client.
        /// </summary>
        public Dictionary<string, Entity> ClientDeck => Decks[clientPlayerID];

        public System.Action OnDeckAltered;

        /// <summary>
        /// The add accessor reads OnDeckChanged[clientPlayerID] first, so subscribing before
        /// UpdateDeck has created the client's entry throws.
        /// </summary>
        public event System.Action OnClientDeckChanged
        {
            add => OnDeckChanged[clientPlayerID] += value;
            remove => OnDeckChanged[clientPlayerID] -= value;
        }

        private string clientPlayerID;

        [SingletonRef]
        private EntityDB db;

        protected override void Awake()
        {
            base.Awake();

            Decks = new Dictionary<string, Dictionary<string, Entity>>();
            OnDeckChanged = new Dictionary<string, System.Action>();

            Singletons.Register(this);

            db.OnLoadedEntities += UpdateDeck;
            ClientPlayerLoader.OnPlayerLoaded += LoadClient;
        }

        private void LoadClient(Player player)
        {
            clientPlayerID = player.AccountInfo.PlayFabId;

            var data = player.UserReadOnlyData;

            // Either change rebuilds the client's deck from the player's current data.
            data.Decks.Value.OnChanged.UnityEvt += () => UpdateDeck(player);
            data.SelectedDeck.Value.OnChanged.UnityEvt += () => UpdateDeck(player);
        }

        /// <summary>
        /// Each call replaces the player's deck dictionary with a new one, so code holding the old
        /// dictionary keeps the stale copy. The selected deck index picks an entry from the deck
        /// list.
        /// </summary>
        public void UpdateDeck(Player player)
        {
            var playerId = player.AccountInfo.PlayFabId;

            if (!OnDeckChanged.ContainsKey(playerId))
            {
                OnDeckChanged[playerId] = null;
            }

            var deck = new Dictionary<string, Entity>();
            Decks[playerId] = deck;

            var data = player.UserReadOnlyData;
            var allDStrings = data.Decks.Value.list[data.SelectedDeck.Value.Value].All;

            foreach (var kvp in db.All)
            {
                var id = kvp.Key;
                var inDeck = allDStrings.DJAny(e => e.Value, id);

                // An entity is kept if it is included automatically or named in the selected deck.
                // For example, a deck listing only X, with Y automatic, yields X and Y, each only
                // if owned.
                if (!(kvp.Value.Definition.IncludedAutomatically || inDeck)) continue;
                var item = player.UserInventory.list.FirstOrDefault(i => i.ItemId == id);

                // Entities missing from the inventory are logged and left out instead of failing
                // the rebuild.
                if (item == null)
                {
                    LogError("Player '%' had an entity in their deck that wasn't in their inventory: '%'", playerId, id);
                    continue;
                }

                deck[id] = kvp.Value;
            }

            // The player's entry is created above, so this lookup cannot miss; it may hold no
            // handlers.
            OnDeckChanged[playerId].Fire();
            OnDeckAltered.Fire();
        }

        private void OnDestroy()
        {
            Singletons.Remove<PlayerEntityDecks>();
        }
    }
}

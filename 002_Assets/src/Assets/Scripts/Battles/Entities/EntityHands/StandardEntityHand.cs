/*
 * Sets up a player's hand on the server in two stages: the castle card alone first, then the rest
 * of the deck once the match entrance ends. Awake subscribes to the spawner's drop event and the
 * dropper's place event, but only on the server. When the player entry arrives, Start splits the
 * player's deck into the castle entity and the normal entities. The first drop after the castle is
 * loaded empties the hand, and SpawnNormalHand later fills it with the normal entities. Each
 * placement cycles the hand, except for the hologram card itself.
 */
namespace Assets.Scripts.Battles.Entities.EntityHands
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Networking;
    using Assets.Scripts.Utilities.ComponentFiltering;
    using Assets.Scripts.Battles.Players;
    using Assets.Scripts.Battles.Entities;
    using Assets.Scripts.Metagame;
    using Assets.Scripts.Battles.Entities.Data;
    using Assets.Scripts.Battles.MatchManagement.GameModes;
    using Assets.Scripts.Battles.Towers.Hologram;
    using static Assets.Scripts.PlayFab.PlayFabPlayers;

    [EntityTag]
    public class StandardEntityHand : RalneVia.DJBehaviour
    {
#pragma warning disable 0649
        public EntityId CastleId;
        [SerializeField] private EntityId hologramId;
        [RalneVia.ComponentRef] private EntityHandManager hand;
        [RalneVia.ComponentRef] private PlayerID playerID;
        [RalneVia.ComponentRef] private EntitySpawner spawner;
#pragma warning restore 0649

        /// <summary>
        /// Non-castle entities from the deck, gathered when the player entry is set and handed over
        /// whole at match entrance end.
        /// </summary>
        private List<Entity> normalEntities = new List<Entity>();
        /// <summary>
        /// True from the moment the castle card enters the hand until the next drop; it also makes
        /// the Assert catch a second castle entry in the same deck.
        /// </summary>
        private bool waitingForCastlePlacement;

        private GameLifeCycle gameLifeCycle;

        protected override void Awake()
        {
            base.Awake();

            // Clients never subscribe, and each handler below also returns early off the server.
            if (!NetworkServer.active)
            {
                return;
            }

            EntitySpawner entitySpawner = GetComponent<EntitySpawner>();
            entitySpawner.OnEntityDropped += OnEntityDropped;

            EntityDropper entityDropper = GetComponent<EntityDropper>();
            entityDropper.OnEntityPlaced += OnEntityPlaced;
        }

        private void Start()
        {
            // This runs on clients too, but SpawnNormalHand returns there, so only the server
            // fills the hand.
            Singletons.Depend<GameLifeCycle>(cycle =>
            {
                gameLifeCycle = cycle;
                gameLifeCycle.OnMatchEntranceEnd += SpawnNormalHand;
            });

            if (NetworkServer.active)
            {
                playerID.OnPlayerEntrySet.Event += entry =>
                {
                    // The deck is keyed by the player's PlayFab id. Each entity's ID is compared
                    // with CastleId.Id, which is the castle asset's name.
                    Dictionary<string, Entity> deck = Singletons.Get<PlayerEntityDecks>().Decks[entry.PlayFabId];

                    foreach (var card in deck)
                    {
                        Entity entity = card.Value;

                        if (entity.ID == CastleId.Id)
                        {
                            Assert(!waitingForCastlePlacement, "Castle already loaded and added to hand!");

                            // The second argument is false here, while SpawnNormalHand passes the
                            // game mode's DoCardCycling flag.
                            hand.SetHand(new List<Entity> { entity }, false);

                            waitingForCastlePlacement = true;
                        }
                        else
                        {
                            normalEntities.Add(entity);
                        }
                    }
                };
            }
        }

        private void OnEntityPlaced(GameObject instance, Entity entity)
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // Placing the hologram card itself never cycles the hand.
            if (entity.UnityID == hologramId)
            {
                return;
            }

            //Don't cycle out a hologram spawning a card when one has already been cycled by the hologram
            if (instance.GetComponent<SpawnedFromHologram>())
            {
                // The hologram entity is looked up by the hologram asset's name and cycled in
                // place of the spawned card.
                entity = spawner.GetEntityForId(hologramId.name);
            }

            hand.TryCycle(entity);
        }

        private void OnEntityDropped(GameObject instance)
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // Only the first drop after the castle loads clears the hand; later drops leave it
            // unchanged.
            if (waitingForCastlePlacement)
            {
                waitingForCastlePlacement = false;

                hand.SetHand(new List<Entity>(), false);
            }
        }

        private void SpawnNormalHand()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // The list instance itself is passed, not a copy made here.
            hand.SetHand(normalEntities, Singletons.Get<GameModeSync>().GameMode.DoCardCycling);
        }
    }
}

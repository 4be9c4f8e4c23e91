/*
 * Shows the player's selected deck as a row of card slots and keeps it in step with live data.
 * Start builds the slots once, subscribes to value changes on every card of every deck and to the
 * selected-deck value, and shows the current deck. Card changes refill one slot, while a deck
 * switch refills them all. Every subscription is recorded in onDestroy and removed when the object
 * is destroyed.
 */
using System;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu
{
    public class EntityDecks : DJBehaviour
    {
        [SerializeField]
        private Transform towerParent;

        [SerializeField]
        private EmptyEvent onLoaded;

        [ComponentRef]
        private EntityCardDeployer deployer;

        /// <summary>
        /// Raised with a slot's position and entry when that slot's OnUse fires.
        /// </summary>
        public Action<int, EntitySelectionEntry> OnTap;
        /// <summary>
        /// Collects the unsubscribe calls made in Start, and OnDestroy runs them together.
        /// </summary>
        private event Action onDestroy;

        private Player player;
        
        //The selected deck
        private int currentDeck;
        /// <summary>
        /// One entry per deck position; built once, then refilled whenever a different deck is
        /// shown.
        /// </summary>
        private EntitySelectionEntry[] slots;
        private EntityDeck[] decks;
        
        private void Start()
        {
            player = ClientPlayerLoader.Player;

            decks = player.UserReadOnlyData.Decks.Value.GetAll();
            for (var deckIdx = 0; deckIdx < decks.Length; deckIdx++)
            {
                var cards = decks[deckIdx].All;
                //Make sure to register for loading data changes
                for (var cardIdx = 0; cardIdx < cards.Length; cardIdx++)
                {
                    // Copies of the loop variables: a C# for loop shares one variable across
                    // iterations, so closures that captured deckIdx or cardIdx directly would all
                    // see the final values.
                    var deckArg = deckIdx;
                    var position = cardIdx;
                    var item = cards[cardIdx];
                    var evt = item.OnChangedValue.Add(newValue => OnCardChanged(deckArg, position, newValue), this);
                    onDestroy += () => item.OnChangedValue.Remove(evt);
                }
                
            }
            
            // The slot count comes from deck 0, so ShowDeck relies on no deck having more cards
            // than that.
            CreateSlots(0);
            
            var selectedDeck = player.UserReadOnlyData.SelectedDeck.Value;
            var selectedDeckEvt = selectedDeck.OnChangedValue.Add(ShowDeck, 0);
            onDestroy += () => selectedDeck.OnChangedValue.Remove(selectedDeckEvt);
            // Called once directly so the slots show the selected deck before any change event
            // arrives.
            ShowDeck(selectedDeck.Value);

            // Fired only after the first deck is on screen.
            onLoaded.Invoke();
        }

        private void CreateSlots(int deckIdx)
        {
            var deck = decks[deckIdx];
            slots = new EntitySelectionEntry[deck.All.Length];
            for (var i = 0; i < deck.All.Length; i++)
            {
                var position = i;
                var slot = deployer.Deploy(null, towerParent);

                slots[position] = slot;
                slot.OnUse += () => OnTap.Fire(position, slot);
                slot.Position = position;
                slot.DeckEntry = true;
            }
        }

        public void ShowDeck(int deckID)
        {
            currentDeck = deckID;
            var deck = decks[deckID];
            for (var i = 0; i < deck.All.Length; i++)
            {
                var entSid = deck.All[i].Value;
                UpdateSlot(i, entSid);
            }
        }

        private void UpdateSlot(int slot, string sid)
        {
            //Update data
            var data = GetData(sid);
            slots[slot].Set(data);
        }

        /// <summary>
        /// Returns null in two cases, and both show as an empty slot: a null sid returns without
        /// logging, and a sid missing from EntityDB is logged first.
        /// </summary>
        private Entity GetData(string sid)
        {
            //When the player is changing their own deck data they may be in the middle of it, so don't assert here.
            if (sid == null)
                return null;
            
            if (!Singletons.Get<EntityDB>().All.TryGetValue(sid, out var data))
            {
                LogError("Player had an entity in their deck that wasn't in EntityDB.All: '%'", sid);
                return null;
            }
            return data;
        }
        
        /// <summary>
        /// Changes to decks that are not shown are skipped here; ShowDeck rereads every card when
        /// that deck is selected.
        /// </summary>
        private void OnCardChanged(int deck, int position, string newValue)
        {
            if (deck == currentDeck)
            {
                UpdateSlot(position, newValue);                
            }

        }

        private void OnDestroy()
        {
            onDestroy.Fire();
        }
    }
}

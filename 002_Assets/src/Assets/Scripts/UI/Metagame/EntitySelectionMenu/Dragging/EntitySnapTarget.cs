using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.DragDrop;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.Dragging
{
    /// <summary>
    /// Decides whether a dragged entry may be dropped onto this entry.
    /// </summary>
    public class EntitySnapTarget : DJBehaviour, SnapTarget
    {
        [ComponentRef]
        private EntitySelectionEntry entry;

        [SingletonRef]
        private PlayerEntityDecks decks;

        public Vector2 Position => transform.position;

        public GameObject GameObject => gameObject;

        /// <summary>
        /// Deck-to-deck drops pass the deck-entry check. A deck-to-library drop is refused when
        /// this library entity is already in the client deck.
        /// </summary>
        public bool AcceptsSnap(GameObject dragging)
        {
            var drag = dragging.GetComponent<EntitySelectionEntry>();

            //Must have an entity
            var entity = drag.Data;
            if (entity == null)
                return false;

            
            //Must be a deck entry to drop in the library and inverse
            if (!entry.DeckEntry && !drag.DeckEntry)
                return false;

            //Prevent two cards of the same entity being in deck
            if (drag.DeckEntry && !entry.DeckEntry)
            {
                var player = ClientPlayerLoader.Player;
                if (decks.ClientDeck.Any(d => d.Key == entry.Data.ID))
                    return false;
            }
            
            //Entities without player data can't be added
            if ((entry.DeckEntry ? entity : entry.Data).PlayerData == null)
                return false;
            
            return true;
        }
    }
}

/*
 * Edits one slot of one of the player's decks. Execute first requires that EntityId is in the
 * inventory; this applies to Remove as well as Add. It then checks RosterId against the number of
 * decks and DeckPosition against the roster's Count(). Add writes the entity into the slot only if
 * CanAddToDeck passes, Remove clears the slot to null, and any other Command returns an error.
 * RosterChangeCommand holds the two accepted command strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class RosterChangeCommand
    {
        public const string Add = "Add";
        public const string Remove = "Remove";
    }

    public class RosterChangeAction : MetagameAction
    {
        public string Command;
        public int RosterId;
        public int DeckPosition;
        public string EntityId;


        public RosterChangeAction(string command, int rosterId, string entityId, int deckPosition)
        {
            Command = command;
            RosterId = rosterId;
            EntityId = entityId;
            DeckPosition = deckPosition;
        }

        public RosterChangeAction(RosterChangeAction data)
        {
            Setup(data);
            Command = data.Command;
            RosterId = data.RosterId;
            DeckPosition = data.DeckPosition;
            EntityId = data.EntityId;
        }

        public override string Execute(Player player)
        {
            bool hasEntity = false;
            foreach (var item in player.UserInventory.list)
            {
                if (item.ItemId == EntityId)
                {
                    hasEntity = true;
                    break;
                }
            }

            if (!hasEntity)
            {
                return "Player tried adding/removing an entity they don't own.";
            }
            UserDataArray<EntityDeck> decks = player.UserReadOnlyData.Decks;
            // Only the upper bound of RosterId is checked here.
            if(RosterId >= decks.Value.list.Length)
            {
                return "Player tried to access deck " + RosterId + "!";
            }

            EntityDeck roster = decks.Value.Get(RosterId);
            DString[] deck = roster.Entities.list;
            if (DeckPosition >= roster.Count())
            {
                return "Player tried to set deck position " + DeckPosition + "!";
            }

            // deckSlot is the slot object inside the roster, so Set changes the deck in place.
            DString deckSlot = deck[DeckPosition];
            if (Command == RosterChangeCommand.Add)
            {
                if (!CanAddToDeck(player, EntityId, deck))
                    return "Not allowed to add " + EntityId + " to deck!";
                deckSlot.Set(EntityId);
            }
            else if (Command == RosterChangeCommand.Remove)
            {
                deckSlot.Set(null);
            }
            else
            {
                return "Command was out of range: " + Command;
            }
            return string.Empty;
        }

        bool CanAddToDeck(Player player, string newEntity, DString[] deck)
        {
            foreach (var dSlot in deck)
            {
                // Every slot is compared, including the target position, so adding an entity
                // already in the deck is refused even when it would land in its own slot.
                if(dSlot.Value == newEntity)
                {
                    Logger.LogWarning("Duplicate!");
                    return false;
                }
            }

            // Indexing the Dictionary throws KeyNotFoundException if the entity id has no
            // definition in TitleData.Entities.
            var entityDef = player.TitleData.Entities[newEntity];

            // Entities marked IncludedAutomatically or HiddenFromRoster can never be placed in a
            // deck by this action.
            if (entityDef.IncludedAutomatically)
            {
                Logger.EvtLogWarning("Included automatically!");
                return false;
            }

            if (entityDef.HiddenFromRoster)
            {
                Logger.LogWarning("Hidden From Roster!");
                return false;
            }
                

            return true;
        }

        /// <summary>
        /// This is the only action shown whose DataCategories is not empty; it returns a single
        /// GetUserData entry.
        /// </summary>
        public override DataCategory[] DataCategories
        {
            get
            {
                return new DataCategory[]
                {
                    new GetUserData(new string[] { "Doot!" })
                };
            }
        }
    }
}

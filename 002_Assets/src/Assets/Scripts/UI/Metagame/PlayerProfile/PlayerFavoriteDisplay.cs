/*
 * Picks the card the player used most across the recorded match history and shows it with its
 * name.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Utilities;
using RalneVia;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerFavoriteCardDisplay : PlayerDependency {
        [SerializeField] private SimpleCardObject card = null;
        [SerializeField] private LocalizedTextSetter cardName = null;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // With no history the tile and name keep whatever they showed before.
            if(player.CardHistory == null || player.CardHistory.matches.Count == 0) return;

            // Sums each card name's counts over all matches; for example, match one {A:2, B:1} and
            // match two {B:3} give A=2, B=4, so B is chosen.
            SortedDictionary<string, int> histogram = new SortedDictionary<string, int>();
            foreach(MatchCardHistory match in player.CardHistory.matches) {
                foreach(CardEntryHistory card in match.entries) {
                    if(histogram.ContainsKey(card.name)) {
                        histogram[card.name] += card.count;
                    } else {
                        histogram.Add(card.name, card.count);
                    }
                }
            }
            if(histogram.Count == 0) return;
            // OrderByDescending is stable and a SortedDictionary yields keys in sorted order, so
            // on a tie the name that sorts first wins.
            string favorite = histogram.OrderByDescending(entry => entry.Value).First().Key;
            EntityDB entityDB = Singletons.Get<EntityDB>();
            LogDebug(histogram);
            // The favorite must be in EntityDB.All and in the inventory, or the lookup or First
            // throws.
            card.Setup(entityDB.All[favorite],
                player.PlayerInventory.First(s => s.Name == favorite).Level
            );
            cardName.ContentId = entityDB.All[favorite].Localization.DisplayNameContent;
        }
    }
}

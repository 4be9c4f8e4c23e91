/*
 * Sets the card frame sprite from the entry's rarity each time the sibling entry fires OnSet.
 * Entities the player owns, meaning player data with remaining uses above zero, get their real
 * rarity frame, and so do shop entries. Every other entity passes rarity -1 to the mapping.
 * usePureFrame picks the pure frame variant over the normal one.
 */
using Assets.Scripts.UI.RarityMapping;
using RalneVia;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    public class CardRarityDisplay : DJBehaviour {
        [SerializeField] private Image frameImage;
        [SerializeField] private RarityFrameMapping frameMapping;
        [SerializeField] private bool usePureFrame = false;
        [ComponentRef] private EntitySelectionEntry entry;

        protected override void Awake() {
            base.Awake();

            entry.OnSet.Event += UpdateCard;
        }
        
        private void UpdateCard(Battles.Entities.Data.Entity entity)
        {
            var owned =
                entity != null && entity?.PlayerData != null && entity.PlayerData.RemainingUses.Value > 0;
            
            EntityRarityDefinition rarity = (owned || entry.InShop ) ? entry.Data.Definition.Rarity : (EntityRarityDefinition) (-1);
            
           frameImage.sprite = usePureFrame ? frameMapping.GetPureFrame(rarity) : frameMapping.GetFrame(rarity);
        }
    }
}

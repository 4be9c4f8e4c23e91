/*
 * Shows a rarity label and colours its text for the entry delivered through Setup from
 * EntitySelectionDependant. The label and the colour both come from the rarity mapping, and an
 * entry without data falls back to Common.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.UI.RarityMapping;
using HeliumMetagame.DataModels.Entities;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    public class CardRarityTextDisplay : EntitySelectionDependant {
        [SerializeField] private LocalizedTextSetter text;
        [SerializeField] private RarityFrameMapping mapping;

        protected override void Setup(EntitySelectionEntry entry) {
            base.Setup(entry);
            EntityRarityDefinition rarity = entry.Data == null ? EntityRarityDefinition.Common : entry.Data.Definition.Rarity;
            text.ContentId = mapping.GetMapping(rarity).label;

            // The colour goes on the TextMeshPro component on the same object as the localized
            // text setter.
            var tmp = text.GetComponent<TextMeshProUGUI>();
            tmp.color = mapping.GetColor(rarity);
        }
    }
}

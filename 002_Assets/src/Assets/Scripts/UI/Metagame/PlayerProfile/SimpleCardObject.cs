/*
 * Fills one card tile from an entity: its icon, the frame sprite for its rarity, its cost and a
 * level number. Profile displays call Setup after creating or finding the tile.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.UI.RarityMapping;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

public class SimpleCardObject : DJBehaviour
{
    [SerializeField] private LocalizedTextSetter cost = null;
    [SerializeField] private LocalizedTextSetter level = null;
    [SerializeField] private Image cardImage = null;
    [SerializeField] private Image rarityFrame = null;
    [SerializeField] private Stat costStat = null;
    [SerializeField] private RarityFrameMapping rarityMap = null;
    [SerializeField] private PlaceholderId entityLabel;

    public void Setup(Entity card, int turretLevel = 1) {
        cardImage.sprite = card.UnityID.Icon;
        FrameMapping rarityMapping = rarityMap.GetMapping(card.Definition.Rarity);
        rarityFrame.sprite = rarityMapping.ActiveSprite;
        // The cost is always read at level 1, whatever turretLevel is passed, and rounded to the
        // nearest whole number; Mathf.RoundToInt sends halves to even, so 2.5 becomes 2.
        int cardCost = Mathf.RoundToInt(card.GlobalStats.ByLevel(costStat, 1)); 
        cost.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => cardCost);
        // The level goes into the entityLabel placeholder; turretLevel defaults to 1 when the
        // caller omits it.
        level.AddReplacementAndUpdate(entityLabel, () => turretLevel);
    }
}

/*
 * Shows a crate's sprite and a localized card-count line, and opens a tooltip listing the crate's
 * contents on request. ShowTooltip passes on the metadata that SetCrateData stored, so
 * SetCrateData must run first.
 */
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Tooltip;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

public class CrateDisplay : DJBehaviour
{
    [SerializeField]
    private Image crateImage;
    [SerializeField]
    private LocalizedTextSetter cardCount;
    [SerializeField]
    private ContentId cardCountId;
    [SerializeField]
    private PlaceholderId spriteId;
    [SerializeField]
    private CrateContentsTooltipTemplate tooltipTemplate;
    [SingletonRef]
    private TooltipManager tooltipManager;
        
    private CrateDisplayMetadata crateMetadata;

    public void SetCrateData(PlayfabItem crateData, CrateDisplayMetadata metadata)
    {
        crateMetadata = metadata;
        crateImage.sprite = crateData.Sprite;
        cardCount.ContentId = cardCountId;
        cardCount.LocalPlaceholderMap[spriteId] = () => 2;
        // This is resolved lazily whenever the text localizes, as the sum of all minimum counts.
        // For example, MinCounts values 3, 2 and 1 give 6.
        cardCount.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => metadata.MinCounts.Values.Sum();
        // Refreshes the text now that its content id and both placeholders are set.
        cardCount.OnUpdateLocalization();
    }

    public void ShowTooltip()
    {
        var template = (CrateContentsTooltipTemplate) tooltipTemplate.Clone();
        template.Metadata = crateMetadata;
        tooltipManager.Show(crateImage.transform.position, template, TooltipAlignment.TOP);
    }
}

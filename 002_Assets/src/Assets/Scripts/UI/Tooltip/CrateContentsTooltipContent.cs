/*
 * Fills a crate tooltip from CrateDisplayMetadata: a total of the minimum card counts, a coin
 * range, and one line per rarity. Each value is installed as a lambda in a text setter's
 * placeholder map, then OnUpdateLocalization renders it. The verbose entries are indexed by
 * rarity, so slot i shows the rarity whose enum value is i. A slot is hidden when the metadata has
 * no count, or a zero count, for that rarity.
 */
using System.Linq;
using Assets.Scripts.Utilities;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.RarityMapping;
using HeliumMetagame.DataModels.Entities;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
	public class CrateContentsTooltipContent : TooltipContent<CrateContentsTooltipTemplate>
	{
		//Backend support components
        [SerializeField] private RarityFrameMapping rarityMap;

		//UI components
		[SerializeField] private LocalizedTextSetter coinAmount;
		[SerializeField] private LocalizedTextSetter totalCardCount;
        
		[SerializeField] private LocalizedTextSetter[] verboseCardCounts; 
		
		[SerializeField] private PlaceholderId minGoldValueId;
		[SerializeField] private PlaceholderId maxGoldValueId;
		[SerializeField] private PlaceholderId spriteId;
		[SerializeField] private PlaceholderId rarityId;

		protected override void Initialize(CrateContentsTooltipTemplate template)
		{
			Initialize(template.Metadata);
		}

		public void Initialize(CrateDisplayMetadata data)
		{
			//Initialize the total card count
			var totalMinCards = data.MinCounts.Values.Sum();
			totalCardCount.LocalPlaceholderMap[spriteId] = () => 2;
			// Holds the sum of the minimum counts across all rarities; for example, 3 common and 1
			// rare give 4.
			totalCardCount.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => totalMinCards;
			totalCardCount.OnUpdateLocalization();
			
			//set coins
			coinAmount.LocalPlaceholderMap[minGoldValueId] = () => data.CurrencyMin;
			coinAmount.LocalPlaceholderMap[maxGoldValueId] = () => data.CurrencyMax ;
			coinAmount.OnUpdateLocalization();
            
			//Initialize individual entries
			for (var index = 0; index < verboseCardCounts.Length; index++)
			{
				var entry = verboseCardCounts[index];
				
				// This relies on the array order matching the enum values. An index with no
				// matching key in MinCounts is hidden below.
				var rarity = (EntityRarityDefinition) index;
            
				//If we don't contain it, hide it
				if (!data.MinCounts.ContainsKey(rarity) || data.MinCounts[rarity] == 0)
				{
					entry.gameObject.SetActive(false);
					continue;
				}
				
				entry.gameObject.SetActive(true);
                
				// Each lambda captures this iteration's minCount and rarityMapping locals.
				var minCount = data.MinCounts[rarity];
                
				var rarityMapping = rarityMap.GetMapping(rarity);

				entry.gameObject.SetActive(true);
				
				entry.LocalPlaceholderMap[spriteId] = () => rarityMapping.inlineIconIndex;
				entry.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => minCount;
				// The rarity label is localized when the placeholder is evaluated, through the
				// LocalizationManager singleton.
				entry.LocalPlaceholderMap[rarityId] = () => Singletons.Get<LocalizationManager>().GetLocalizedTextString(rarityMapping.label);
				
				
				entry.OnUpdateLocalization();
			}
		}
	}
}

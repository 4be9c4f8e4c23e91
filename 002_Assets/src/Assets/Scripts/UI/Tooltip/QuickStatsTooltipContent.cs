/*
 * Shows two quick stats for the entity in the template. For each of the two stats named on the
 * entity's UnityID, it sets the icon and writes the stat's value at the entity's level into the
 * text's dynamic placeholder.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tooltip
{
    public class QuickStatsTooltipContent : TooltipContent<QuickStatsTooltipTemplate>
    {
        [SerializeField] private Image stat1Icon;
        [SerializeField] private Image stat2Icon;

        [SerializeField] private LocalizedTextSetter stat1Text;
        [SerializeField] private LocalizedTextSetter stat2Text;

        protected override void Initialize(QuickStatsTooltipTemplate template)
        {
            var entity = template.Entity;

            var entityLevel = entity.PlayerData.CustomData.Level.Value;

            UpdateStatView(entity, entityLevel, entity.UnityID.QuickStat1, stat1Text, stat1Icon);
            UpdateStatView(entity, entityLevel, entity.UnityID.QuickStat2, stat2Text, stat2Icon);
        }
        
        private void UpdateStatView(
            Battles.Entities.Data.Entity entity, 
            int entityLevel, 
            Stat stat, 
            LocalizedTextSetter textField, 
            Image icon)
        {
            var statsPerLevel = entity.GlobalStats.Get(stat);

            // The lambda calls ByLevel each time the text refreshes, but entityLevel is fixed at
            // the value read during Initialize.
            textField.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => statsPerLevel.ByLevel(entityLevel));

            icon.sprite = stat.Icon;
        }
    }
}

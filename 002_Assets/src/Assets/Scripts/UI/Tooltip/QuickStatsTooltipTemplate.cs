/*
 * Tooltip data asset, creatable from the editor asset menu, that holds one Entity reference.
 */
using Assets.Scripts.Battles.Entities.Data;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    [CreateAssetMenu(fileName = "QuickStatsTooltipTemplate", menuName = "Data/Developer/QuickStatsTooltipTemplate")]
    public class QuickStatsTooltipTemplate : TooltipTemplate
    {
        public Entity Entity;
    }
}

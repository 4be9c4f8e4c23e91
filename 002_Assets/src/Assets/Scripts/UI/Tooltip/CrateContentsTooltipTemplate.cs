using Assets.Scripts.Metagame;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    /// <summary>
    /// Data struct that can be on your Things ScriptableObject to define the look for your thing.
    /// </summary>
    [CreateAssetMenu(fileName = "CrateContentsTooltipTemplate", menuName = "Data/Developer/CrateContentsTooltipTemplate")]
    public class CrateContentsTooltipTemplate : TooltipTemplate
    {
        /// <summary>
        /// An auto-property is not serialized by Unity, so Metadata must be set at runtime before
        /// the tooltip is shown.
        /// </summary>
        public CrateDisplayMetadata Metadata { get; set; }
    }
}

/*
 * Tooltip data asset naming the localized text to show and, optionally, one placeholder id with
 * the number to put in it.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    [CreateAssetMenu(fileName = "TextTooltipTemplate", menuName = "Data/Developer/TextTooltipTemplate")]
    public class TextTooltipTemplate : TooltipTemplate
    {
        public ContentId TextContent;
        public PlaceholderId PlaceholderId;
        public float placeholderValue;
    }
}

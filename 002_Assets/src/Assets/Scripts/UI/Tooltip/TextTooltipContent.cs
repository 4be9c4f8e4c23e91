/*
 * Fills a localized text tooltip from a TextTooltipTemplate by setting its content id and, when
 * one is given, a single placeholder replacement.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    public class TextTooltipContent : TooltipContent<TextTooltipTemplate>
    {
        [SerializeField]
        private LocalizedTextSetter text;

        protected override void Initialize(TextTooltipTemplate template)
        {
            text.ContentId = template.TextContent;
            if (template.PlaceholderId != null) // Guarding this being null allows the non-placeholder case to be bypassed.
            {
                // The value is passed as a lambda over the template, so it reads the template's
                // field instead of a fixed number.
                text.AddReplacementAndUpdate(template.PlaceholderId, () => template.placeholderValue);
            }
        }
    }
}

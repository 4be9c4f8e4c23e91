using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    /// <inheritdoc />
    /// <summary>
    /// A small tooltip header and body element that populates input header and body text.
    /// </summary>
    public class HeaderAndBodyTooltipContent : TooltipContent<HeaderAndBodyTooltipTemplate>
    {
        //Serialized inputs
        [SerializeField] private Assets.External.Localization.Scripts.Localization.Components.LocalizedTextSetter headerText;
        [SerializeField] private Assets.External.Localization.Scripts.Localization.Components.LocalizedTextSetter bodyText;

        protected override void Initialize(HeaderAndBodyTooltipTemplate template)
        {
            headerText.ContentId = template.HeaderTextContent;
            bodyText.ContentId = template.BodyTextContent;

            // Requires a TextMeshProUGUI on the header object; the body keeps its own color.
            headerText.GetComponent<TMPro.TextMeshProUGUI>().color = template.HeaderTextColor;
        }
    }
}

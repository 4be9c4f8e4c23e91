using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    /// <summary>
    /// Data struct that can be on your Things ScriptableObject to define the look for your thing.
    /// </summary>
    [CreateAssetMenu(fileName = "HeaderAndBodyTooltipTemplate", menuName = "Data/Developer/HeaderAndBodyTooltipTemplate")]
    public class HeaderAndBodyTooltipTemplate : TooltipTemplate
    {
        [SerializeField]
        private ContentId headerTextContent;

        [SerializeField]
        private ContentId bodyTextContent;

        /// <summary>
        /// Black is the default for newly created template assets.
        /// </summary>
        [SerializeField]
        private Color headerTextColor = Color.black;

        /// <summary>
        /// Getters only, so runtime code cannot change the values set in the inspector.
        /// </summary>
        public Color HeaderTextColor { get { return headerTextColor; } }

        public ContentId HeaderTextContent { get { return headerTextContent; } }

        public ContentId BodyTextContent { get { return bodyTextContent; } }
    }
}

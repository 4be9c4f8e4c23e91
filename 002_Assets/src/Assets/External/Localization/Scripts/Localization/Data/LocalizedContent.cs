/*
 * Holds parsed localized entries. Text is a sequence of typed nodes and an image is a sprite. A
 * meta object bundles a text with the arguments needed to render it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.External.Localization.Scripts.Localization.Data
{
    public abstract class LocalizedContent
    {

    }
    
    public class LocalizedTextNode
    {
        /// <summary>
        /// For StaticText nodes this is the literal text; for the other node types it is the
        /// placeholder or content key name without brackets.
        /// </summary>
        public string Text;
        public TextNodeType NodeType;

        public LocalizedTextNode(string text, TextNodeType nodeType)
        {
            Text = text;
            NodeType = nodeType;
        }
    }

    public class LocalizedText : LocalizedContent
    {
        public LocalizedTextNode[] TextNodes;

        public LocalizedText(LocalizedTextNode[] textNodes)
        {
            TextNodes = textNodes;
        }
    }

    public class LocalizedImage : LocalizedContent
    {
        public Sprite Image;

        public LocalizedImage(Sprite image)
        {
            Image = image;
        }
    }
    
    /// <summary>
    /// Keeps the id as well as the parsed text, so a re-render through the manager looks the id up
    /// in whatever culture is current at that time.
    /// </summary>
    public class LocalizedTextMeta
    {
        public LocalizedText LocalizedText;
        public ContentId ContentId;
        public Dictionary<PlaceholderId, System.Func<object>> LocalPlaceholderMap;
        public string NumberFormatOverride;

        public LocalizedTextMeta(LocalizedText localizedText, ContentId contentId, Dictionary<PlaceholderId, System.Func<object>> localPlaceholderMap, string numberFormatOverride)
        {
            LocalizedText = localizedText;
            ContentId = contentId;
            LocalPlaceholderMap = localPlaceholderMap;
            NumberFormatOverride = numberFormatOverride;
        }
    }
}

/*
 * Asset that names one piece of localized content; its asset name is the key used in localization
 * files.
 */
using Assets.Scripts.Utilities;
using System;
using UnityEngine;

namespace Assets.External.Localization.Scripts.Localization.Data
{
    [CreateAssetMenu(fileName = "ContentId", menuName = "Data/Localization/ContentId")]
    public class ContentId : DJScriptableObject
    {
        public static ContentId Empty;
        public static ContentId Dynamic;

        /// <summary>
        /// Set at runtime while localization files are parsed; not saved with the asset.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public bool HasPlaceholders;
    }
}

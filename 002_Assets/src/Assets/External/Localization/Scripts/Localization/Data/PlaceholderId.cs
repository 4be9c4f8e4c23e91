/*
 * Asset naming a placeholder that localized text refers to in curly braces, with an optional
 * number format. The static slots hold shared ids that the manager assigns at startup.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.External.Localization.Scripts.Localization.Data
{
    [CreateAssetMenu(fileName = "PlaceholderId", menuName = "Data/Localization/PlaceholderId")]
    public class PlaceholderId : DJScriptableObject
    {
        public static PlaceholderId Dynamic;

        public static PlaceholderId Hours;
        public static PlaceholderId Minutes;
        public static PlaceholderId Seconds;

        [SerializeField] 
        private string numberFormat;

        /// <summary>
        /// When empty, GetLocalizedTextString uses the per-call format override instead.
        /// </summary>
        public string NumberFormat { get { return numberFormat; } }
    }
}

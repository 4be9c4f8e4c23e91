/*
 * Supplies the player level to localized text through a placeholder. The manager pulls the value
 * through a registered getter, and setting Level tells the manager to refresh.
 */
using RalneVia;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class PlayerLevelLocalizer : DJBehaviour
    {
        [SerializeField]
        [Space, Header("Localization")]
        private PlaceholderId playerLevel;
        
        private string level;
        
        [SingletonRef]
        private LocalizationManager localizationManager;
        
        public string Level
        {
            get => level;
            set
            {
                level = value;
                // Tells the manager that the placeholder's value changed; the getter registered in
                // Awake returns the new level.
                localizationManager.OnReplacementChanged(playerLevel);
            }
        }
        
        protected override void Awake()
        {
            base.Awake();

            // The lambda reads Level on each lookup, so it reflects later assignments.
            localizationManager.RegisterReplacement(playerLevel, () => Level);
        }

        private void OnDestroy()
        {
            localizationManager.UnregisterReplacement(playerLevel);
        }
    }
}

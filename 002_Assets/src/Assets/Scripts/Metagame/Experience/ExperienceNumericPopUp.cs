/*
 * Shows a gained XP amount as a plus-prefixed number in a localized text field. SetXp asks
 * LocalizationManager to format the value with the N0 pattern and prepends "+". It then passes a
 * closure returning that string as the replacement for the configured placeholder.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Metagame.Experience
{
    public class ExperienceNumericPopUp : DJBehaviour
    {
        [SerializeField]
        private LocalizedTextSetter numberText;

        [SerializeField]
        private PlaceholderId dynamicValueId;

        [SingletonRef]
        private LocalizationManager localizationManager;

        public void SetXp(int xp)
        {
            var valueString = localizationManager.GetLocalizedStringFromNumber(xp, "N0");
            valueString = "+" + valueString;
            numberText.AddReplacementAndUpdate(dynamicValueId, () => valueString);
        }
    }
}

/*
 * Shows a short-lived pop-up whenever the root's PlayerCurrency reports gold added. The prefab is
 * instantiated at the reported position, its localized text gets a plus sign and the amount
 * formatted with N0, and it is destroyed one second later.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Display
{
    public partial class GoldDisplay : UI.Display
    {
        [SerializeField] private PlaceholderId dynamicValue;
        [SerializeField] private GameObject goldDisplayPopUp;

        [SingletonRef] private LocalizationManager localization;

        protected override void Start()
        {
            base.Start();

            // Roots without PlayerCurrency get no subscription, so no gold pop-ups appear.
            if (Root.GetComponent<PlayerCurrency>() != null)
            {
                Root.GetComponent<PlayerCurrency>().OnGoldAdded.Add(DisplayGold);
            }
        }

        private void DisplayGold(int goldEarned, Vector2 position)
        {
            var display = Instantiate(goldDisplayPopUp, position, Quaternion.identity);
            var textSetter = display.GetComponentInChildren<LocalizedTextSetter>();

            // The replacement is a closure over goldEarned, so the text is rebuilt from that
            // amount whenever the setter refreshes.
            textSetter.AddReplacementAndUpdate(dynamicValue, () => "+" + localization.GetLocalizedStringFromNumber(goldEarned, "N0"));

            Destroy(display, 1);
        }
    }
}

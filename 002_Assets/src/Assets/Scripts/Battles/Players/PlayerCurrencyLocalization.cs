/*
 * Binds the local player's gold to localization placeholders once the LocalPlayer singleton is
 * available. The current-gold placeholder is registered with a getter that reads PlayerCurrency
 * live. Each whole-number change in currency tells the localization manager to refresh that
 * placeholder. When max gold loads, it is added to the max-gold text setter.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players
{
    public class PlayerCurrencyLocalization : DJBehaviour {
        [SerializeField] private PlaceholderId inGameCurrentPlayerGold;
        [SerializeField] private PlaceholderId maxIngameGoldId;
        [SerializeField] private LocalizedTextSetter maxGoldDisplay;
        
        private LocalizationManager localization;
        private PlayerCurrency currency;

        protected override void Awake() {
            Singletons.Depend<LocalPlayer>(p => {
                localization = Singletons.Get<LocalizationManager>();
                currency = p.GetComponent<PlayerCurrency>();

                currency.OnMaxGoldLoaded.Event += max => {
                    // The getter returns currency.MaxGold at update time rather than the loaded
                    // value passed to this handler.
                    maxGoldDisplay.AddReplacementAndUpdate(maxIngameGoldId, () => currency.MaxGold);
                };

                currency.OnCurrencyChangeInt += value => {
                    localization.OnReplacementChanged(inGameCurrentPlayerGold);
                };

                // Registered with a function rather than a value, so each refresh reads the
                // current gold.
                localization.RegisterReplacement(inGameCurrentPlayerGold, () => currency.Currency);
            });
        }

        private void OnDestroy() {
            if (App.Closing) {
                return;
            }

            // localization stays unset if the LocalPlayer callback never ran, so the check skips
            // unregistering in that case.
            if (localization) {
                localization.UnregisterReplacement(inGameCurrentPlayerGold);
            }
        }
    }
}

/*
 * Shows the player's display name, or a localized default text when the profile has none.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerNameDisplay : PlayerDependency {
        [SerializeField] private LocalizedTextSetter playerName = null;
        [SerializeField] private ContentId defaultName = null;
        [SingletonRef] LocalizationManager localizationManager = null;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // Only null selects the default; any non-null name, even an empty one, is shown as is.
            if(player.DisplayName == null) {
                // The lookup sits inside the lambda, so the default text is resolved each time the
                // setter evaluates the placeholder, not once here.
                playerName.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => {
                    return localizationManager.GetLocalizedTextString(defaultName);
                });
                return;
            }
            playerName.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => {
                return player.DisplayName;
            });
        }
    }
}

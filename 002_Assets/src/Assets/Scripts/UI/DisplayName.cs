/*
 * Fills a localized text with a player's name and, outside tutorials, the flag for their country
 * code. Once the LocalPlayer singleton is available, each camera flip setting event looks up the
 * local player's DisplayNames and subscribes to the entry for this component's team, converted
 * with CameraFlipped. Each delivered display is handed to SetupPlayerNameUI. That method picks the
 * flag sprite asset from the first letter of the country code, fills the name and country
 * placeholders, and refreshes the text.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.PlayerInfo;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class DisplayName : DJBehaviour
    {
        /// <summary>
        /// Converted with CameraFlipped before the lookup in Start, so the entry shown depends on
        /// the current flip setting.
        /// </summary>
        [SerializeField] private TeamID team;
        [SerializeField] private PlaceholderId playerNameId;
        [SerializeField] private PlaceholderId countryCodeId;
        /// <summary>
        /// The flag sprites are split across two assets by the first letter of the country code, A
        /// to L and M to Z.
        /// </summary>
        [SerializeField] private TMP_SpriteAsset flagsAtoL;
        [SerializeField] private TMP_SpriteAsset flagsMtoZ;
        /// <summary>
        /// Used in place of the regular content when no flag is shown, and only the player name
        /// placeholder is filled for it.
        /// </summary>
        [SerializeField] private ContentId flaglessNameContent;

        [ComponentRef] private LocalizedTextSetter text;
        [SingletonRef] private GameModeSync gameModeSync;

        /// <summary>
        /// Static so that other components can share it. nameText and countryText may be the same
        /// setter, as Start passes them.
        /// </summary>
        public static void SetupPlayerNameUI(string countryCode, string playerName, LocalizedTextSetter nameText,
            LocalizedTextSetter countryText, TMP_SpriteAsset aToL, TMP_SpriteAsset mToZ, PlaceholderId countryCodeId,
            PlaceholderId playerNameId, bool showFlag, ContentId flagless)
        {
            // A missing code falls back to US, whose flag is in the M to Z asset because U lies
            // between M and Z.
            if (countryCode.IsNullOrEmpty())
            {
                DJLog.LogWarning("Country code was null or empty. Defaulting to US.");
                countryText.Text.spriteAsset = mToZ;
                countryCode = "US";
            }
            else
            {
                char firstLetter = countryCode[0];
                // The first letter is compared as an ASCII code, where A to L are 65 to 76 and M
                // to Z are 77 to 90. For example, "DE" starts with 68 and takes aToL, and "SE"
                // starts with 83 and takes mToZ. Lowercase codes such as "de" (100) reach the else
                // branch and become US.
                byte id = (byte) firstLetter;

                if (id >= 65 && id <= 76)
                {
                    countryText.Text.spriteAsset = aToL;
                }
                else if (id >= 77 && id <= 90)
                {
                    countryText.Text.spriteAsset = mToZ;
                }
                else
                {
                    DJLog.LogWarning(
                        "First letter of country code wasn't in the range of A to Z somehow: %. Defaulting to US.",
                        countryCode);
                    countryText.Text.spriteAsset = mToZ;
                    countryCode = "US";
                }
            }

            // Without a flag, the country placeholder is left unset, but the sprite asset chosen
            // above is still assigned to countryText.
            if (!showFlag)
            {
                nameText.ContentId = flagless;
                // The placeholder providers are lambdas that capture the strings, so later
                // localization refreshes keep returning the same name and country.
                nameText.LocalPlaceholderMap[playerNameId] = () => playerName;
                nameText.OnUpdateLocalization();
            }
            else
            {
                countryText.LocalPlaceholderMap[countryCodeId] = () => countryCode;
                nameText.LocalPlaceholderMap[playerNameId] = () => playerName;
                nameText.OnUpdateLocalization();
                
                // Skips a second refresh when one setter serves as both texts.
                if (nameText != countryText)
                {
                    countryText.OnUpdateLocalization();
                }
            }
        }

        private void Start()
        {
            // Cleared so nothing is shown until a name arrives through the flip event.
            text.Text.text = string.Empty;

            Singletons.Depend<LocalPlayer>(player =>
            {
                CameraFlipSetting.OnFlipSet.Event += garb =>
                {
                    var playerNames = player.GetComponent<DisplayNames>();

                    playerNames.EventOf(team.CameraFlipped(), display =>
                    {
                        bool shouldShowFlag = true;

                        // The flag is hidden when there is no GameModeSync and also during a
                        // tutorial.
                        if (gameModeSync != null)
                        {
                            shouldShowFlag = !gameModeSync.IsTutorial();
                        }
                        else
                        {
                            shouldShowFlag = false;
                        }

                        // Passes the same setter for name and country, so both placeholders
                        // resolve in this single text.
                        SetupPlayerNameUI(display.Country, display.Name, text, text, flagsAtoL, flagsMtoZ,
                            countryCodeId,
                            playerNameId, shouldShowFlag, flaglessNameContent);
                    });
                };
            });
        }
    }
}

/*
 * Builds the leaderboard menu, the player profile popup and the no-profile modal configuration out
 * of code, with listeners saved into the objects through UnityEventTools. SocialMenu builds one
 * views array and hands it both to the Leaderboard component, which makes one tab per view, and to
 * the row prefab, which gets one stat column per view. Both the rows and the own-profile button
 * reach the same PlayerProfile popup and information modal. The helpers at the end make localized
 * texts, fill arrays of nested row types by reflection, and supply blank sprites and empty flag
 * sheets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Metagame.Leaderboards;
using Assets.Scripts.Metagame.PlayfabStats;
using Assets.Scripts.UI.Metagame.PlayerProfile;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.RarityMapping;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The leaderboard menu: a tab per leaderboard view (the statistic asset's name is the PlayFab statistic), a row per place with
    /// the player's own row highlighted, the player's score on the shown board, and a button for the player's own profile. A tap
    /// on a row opens that player's profile (U12, U13).
    /// </summary>
    public static partial class Bootstrap
    {
        private static GameObject SocialMenu()
        {
            GameObject menu = MenuPrefab("SocialMenu", "MenuLeaderboard");
            // Both popup ids are loaded once and shared by the own-profile button and every row,
            // so all of them open the same popup.
            PopupID profile = Asset<PopupID>("Data/Popups/PlayerProfile"), informationModal = Asset<PopupID>("Data/Popups/InformationModal");

            GameObject board = Make("Leaderboard", menu.transform);
            // The order of this array is the order of the tabs and of the stat columns in each
            // row, because both are built from it.
            var views = new[]
            {
                new LeaderboardView { Stat = Asset<PlayFabPlayerStatistic>("Data/Social/Skill Rating"), Label = Content("LeaderboardTabRating") },
                new LeaderboardView { Stat = Asset<PlayFabPlayerStatistic>("Data/Social/Wins"), Label = Content("LeaderboardTabWins") },
            };
            // Each field name is followed by its value; maxResults 10 is the place count the
            // Leaderboard component is given.
            Add<Leaderboard>(board, "maxResults", 10, "parent", Make("Entries", board.transform).transform, "tabParent", Make("Tabs", board.transform).transform,
                "tabPrefab", LeaderboardTabPrefab(), "entryPrefab", LeaderboardEntryPrefab(views, profile, informationModal), "views", views);
            Add<LeaderboardText>(board, "localPlayerMmrId", Placeholder("LeaderboardMmr"));
            Text("Score", board.transform, "LeaderboardScore");

            ThemedButton own = Button("Profile", menu.transform, "SocialMyProfile");
            // AddPersistentListener stores the call in the button's serialized onClick, so it
            // stays with the object rather than existing only at run time; localPlayer true makes
            // this copy show the player's own profile.
            UnityEventTools.AddPersistentListener(own.onClick, Add<ShowPlayerProfilePopup>(own.gameObject, "popupId", profile, "localPlayer", true, "informationModal", informationModal).ShowPopup);
            return menu;
        }

        private static GameObject LeaderboardTabPrefab()
        {
            GameObject tab = Prefab("LeaderboardTab");
            ThemedButton press = Button("Button", tab.transform);
            // The label is searched for with inactive children included, so it is found even when
            // the button's text object is disabled; selectedOffset 20 is passed as is to
            // LeaderboardTab.
            Add<LeaderboardTab>(tab, "label", press.GetComponentInChildren<LocalizedTextSetter>(true), "sprite", Add<Image>(Make("Background", tab.transform)),
                "selectedSprite", SocialSprite("LeaderboardTabSelected"), "unSelectedSprite", SocialSprite("LeaderboardTab"), "button", press, "selectedOffset", 20);
            return tab;
        }

        /// <summary>A row: rank, flag, name and one column per view's statistic; a tap opens the player's profile.</summary>
        private static GameObject LeaderboardEntryPrefab(LeaderboardView[] views, PopupID profile, PopupID informationModal)
        {
            GameObject entry = Prefab("LeaderboardEntry");
            Image background = Add<Image>(entry);
            LocalizedTextSetter number = Text("Rank", entry.transform, "Dynamic"), name = Text("Name", entry.transform, "LeaderboardName"),
                flag = Text("Flag", entry.transform, "LeaderboardFlag");
            // Each view becomes one row of field pairs for SocialRows; with the two views above
            // this gives two LeaderboardStatEntry values, named after the "Skill Rating" and
            // "Wins" assets.
            var stats = new object[views.Length][];
            for (int i = 0; i < views.Length; i++)
            {
                stats[i] = new object[] { "Stat", views[i].Stat, "Text", Text(views[i].Stat.name, entry.transform, "Dynamic") };
            }
            // normalSprite holds two sprites, a plain row and an alternate one, and selfSprite is
            // a third sprite for the player's own row.
            Add<LeaderboardEntry>(entry, "number", number, "displayName", name, "countryText", flag, "defaultPlayerName", Content("LeaderboardDefaultName"),
                "stats", SocialRows<LeaderboardEntry>("LeaderboardStatEntry", stats), "background", background,
                "countryCodeId", Placeholder("LeaderboardCountryCode"), "playerNameId", Placeholder("LeaderboardPlayerName"),
                "flagsAtoL", SocialFlags("FlagsAtoL"), "flagsMtoZ", SocialFlags("FlagsMtoZ"),
                "normalSprite", new[] { SocialSprite("LeaderboardRow"), SocialSprite("LeaderboardRowAlternate") }, "selfSprite", SocialSprite("LeaderboardRowSelf"));
            // Unlike the own-profile button, this ShowPlayerProfilePopup does not set localPlayer.
            UnityEventTools.AddPersistentListener(Add<ThemedButton>(entry).onClick, Add<ShowPlayerProfilePopup>(entry, "popupId", profile, "informationModal", informationModal).ShowPopup);
            return entry;
        }

        private static IEnumerable<GameObject> SocialPopups()
        {
            yield return PlayerProfilePopup();
        }

        /// <summary>
        /// The player profile: what PlayerObject.Player feeds to the PlayerDependency widgets on the popup, hidden until it is there.
        /// </summary>
        private static GameObject PlayerProfilePopup()
        {
            // The popup is blocking and sits on the middle layer; Popup gives it the
            // PopupRegistration that the close button uses below.
            GameObject popup = Popup("PlayerProfile", "PlayerProfile", PopupLayer.Middle, ModalBackgroundBehavior.Blocking);
            var registration = popup.GetComponent<PopupRegistration>();
            Add<PlayerObject>(popup);
            Transform content = Make("Content", popup.transform).transform;
            // Only the Content child is hidden, so the Close button, which is parented to the
            // popup itself, stays usable while no player is set.
            Add<PlayerHideOnAwakeMissingDisplay>(popup, "toHide", new[] { content.gameObject });

            Add<PlayerNameDisplay>(popup, "playerName", Text("Name", content, "Dynamic"), "defaultName", Content("LeaderboardDefaultName"));
            GameObject card = Prefab("ProfileCard");
            // The card prefab is filled in here, before PlayerDeckDisplay receives it, so each
            // copy it makes already has its SimpleCardObject.
            SimpleCard(card);
            Add<PlayerDeckDisplay>(popup, "deckGrid", Make("Deck", content).transform, "cardPrefab", card);
            Add<PlayerCardsFoundDisplay>(popup, "text", Text("CardsFound", content, "ProfileCardsFound"),
                "foundId", Placeholder("ProfileCardsFound"), "toFindId", Placeholder("ProfileCardsToFind"));
            Add<PlayerFavoriteCardDisplay>(popup, "card", SimpleCard(Make("FavoriteCard", content)),
                "cardName", Text("FavoriteCardName", content, "ProfileNoFavoriteCard"));
            // Three planets, numbered from 1: i = 0 gives "ProfilePlanet1" and the sprite
            // "Planet1", and i = 2 gives "ProfilePlanet3" and "Planet3".
            var planets = new object[3][];
            for (int i = 0; i < planets.Length; i++)
            {
                planets[i] = new object[] { "title", Content("ProfilePlanet" + (i + 1)), "image", SocialSprite("Planet" + (i + 1)) };
            }
            Add<PlayerPlanetDisplay>(popup, "playerPlanetImage", Add<Image>(Make("Planet", content)), "playerPlanetName", Text("PlanetName", content),
                "planetData", SocialRows<PlayerPlanetDisplay>("PlanetPair", planets));
            Add<PlayerShipDisplay>(popup, "playerShipHealth", Text("ShipHealth", content, "ProfileShipHealth"),
                "shipBuilding", Asset<EntityId>("Data/Towers/ship-building"), "healthStat", Asset<Stat>("Data/Stats/Health"));
            // The key strings are passed as they are, so each must match a statistic name exactly,
            // as "Skill Rating" and "Wins" match the leaderboard assets.
            Add<PlayerStatisticDisplay>(popup, "key", "Skill Rating", "text", Text("SkillRating", content, "ProfileSkillRating"));
            Add<PlayerStatisticDisplay>(popup, "key", "Skill Record High", "text", Text("SkillRecordHigh", content, "ProfileSkillRecordHigh"));
            Add<PlayerStatisticDisplay>(popup, "key", "Wins", "text", Text("Wins", content, "ProfileWins"));
            // "P0" is the .NET percent format with no decimals: it multiplies by 100 and rounds,
            // so 0.456 shows as about 46 percent.
            Add<PlayerWinPercentDisplay>(popup, "text", SocialText("WinPercent", content, "ProfileWinPercent", "numberFormatOverride", "P0"));

            ThemedButton close = Button("Close", popup.transform, "ButtonOk");
            // Close hides the popup through its own registration rather than through a stored
            // popup id.
            UnityEventTools.AddPersistentListener(close.onClick, registration.HideMyself);
            return popup;
        }

        /// <summary>A card as the profile shows it: icon, rarity frame, energy cost and level.</summary>
        private static SimpleCardObject SimpleCard(GameObject card)
        {
            // The component is returned so that callers can use it directly, as the favourite-card
            // display does.
            return Add<SimpleCardObject>(card, "cost", Text("Cost", card.transform, "Dynamic"), "level", Text("Level", card.transform, "ProfileCardLevel"),
                "cardImage", Add<Image>(Make("Icon", card.transform)), "rarityFrame", Add<Image>(Make("Frame", card.transform)),
                "costStat", Asset<Stat>("Data/Stats/EnergyCost"), "rarityMap", Asset<RarityFrameMapping>("Data/Social/RarityFrames"),
                "entityLabel", Placeholder("ProfileCardLevel"));
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> SocialModals()
        {
            yield return Modal(InformationModalConfigurer.InformationModalType.NO_PROFILE, "ModalNoProfile", true);
        }

        /// <summary>
        /// The social menu adds nothing to the scene canvas.
        /// </summary>
        private static void SocialScene(Transform canvas)
        {
        }

        /// <summary>A text with its content id (and any other serialized field of its setter), as the scene holds it.</summary>
        private static LocalizedTextSetter SocialText(string name, Transform parent, string content, params object[] fields)
        {
            GameObject go = Make(name, parent);
            Add<TextMeshProUGUI>(go);
            // contentId always comes first, and the caller's extra name/value pairs are appended
            // after it, as with numberFormatOverride for the win percent.
            var all = new List<object> { "contentId", Content(content) };
            all.AddRange(fields);
            return Add<LocalizedTextSetter>(go, all.ToArray());
        }

        /// <summary>Serialized rows of a type that the class keeps to itself (a private struct), each row's fields by name.</summary>
        private static Array SocialRows<TOwner>(string type, object[][] rows)
        {
            // Public and non-public nested types are both searched; if no type has this name, row
            // is null and Array.CreateInstance throws ArgumentNullException.
            Type row = typeof(TOwner).GetNestedType(type, BindingFlags.NonPublic | BindingFlags.Public);
            Array array = Array.CreateInstance(row, rows.Length);
            for (int r = 0; r < rows.Length; r++)
            {
                // For a struct row this is a boxed copy, so the SetValue calls below change the
                // box, and array.SetValue then copies the filled value into the array.
                object value = Activator.CreateInstance(row);
                // The row is read as pairs, such as {"Stat", stat, "Text", text}: i = 0 sets Stat
                // and i = 2 sets Text. An odd length runs past the end, and GetField(string) finds
                // only public fields.
                for (int i = 0; i < rows[r].Length; i += 2)
                {
                    row.GetField((string)rows[r][i]).SetValue(value, rows[r][i + 1]);
                }
                array.SetValue(value, r);
            }
            return array;
        }

        /// <summary>Art that is not shipped: a blank sprite.</summary>
        private static Sprite SocialSprite(string name)
        {
            // The rect covers the whole 100 by 100 texture, and the pivot is the centre.
            Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A country-flag sprite sheet, whose art is not shipped.</summary>
        private static TMP_SpriteAsset SocialFlags(string name)
        {
            // A new sprite asset with only its name set and no sprites in it.
            TMP_SpriteAsset flags = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
            flags.name = name;
            return flags;
        }
    }
}

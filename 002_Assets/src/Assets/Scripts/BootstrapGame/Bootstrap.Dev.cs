using System.Linq;
using System.Reflection;
using Asset.Scripts.Tutorial.MetaGameTutorial;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Developer;
using Assets.Scripts.Developer.Cheats;
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.InAppPurchase.IAPTesting;
using Assets.Scripts.Maps;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Metagame.DeveloperCheats;
using Assets.Scripts.Notifications.LocalNotifications;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Tutorial.MetaGameTutorial;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Tags;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The developer tools of the metagame (D2, D3, D5) and the metagame tutorial (D8).
    /// The developer menu, opened from the top bar: a dev account's currencies, statistics and campaign (shown to dev accounts only),
    /// and in a development build the developer options, the PlayFab title, a new device identity, the IP override and the AI deck and
    /// map for the next battle. What the code does not gate itself (the options, the menu's key, its button for every player) is
    /// development-only: a development build's scene holds it, a release build's does not. The shop's IAP test keys and the test
    /// notification gate themselves on the build.
    /// The tutorial: the hand that each step's listener points at its control (the roster tab, the turret card, the upgrade button,
    /// the battle tab), the battle button locked until its step, the rewind when the upgrade window closes before the upgrade, and
    /// the hand hidden on a tab change or over a popup.
    /// </summary>
    public static partial class Bootstrap
    {
        private const string DeveloperData = "Data/Developer/";
        private const string MetaGameTutorialData = "Data/Tutorial/MetaGame/";

        /// <summary>The Metagame scene's developer menu and tutorial, over the menus.</summary>
        private static void DevScene(Transform canvas, CampaignData campaign)
        {
            DeveloperMenu(canvas, canvas.Find("TopBar"), campaign);
            MetaGameTutorialScene(canvas);
        }

        private static void DeveloperMenu(Transform canvas, Transform topBar, CampaignData campaign)
        {
            GameObject menu = Make("DeveloperMenu", canvas);
            menu.SetActive(false);
            ToggleActive open = Add<ToggleActive>(menu);
            Button close = DevButton("Close", menu.transform, "DevClose");
            UnityEventTools.AddPersistentListener(close.onClick, open.Disable);

            // A dev account's changes, checked again by the rules.
            GameObject cheats = Make("Cheats", menu.transform);
            Add<EnableOnDev>(cheats);
            DevCurrency(cheats.transform, "Gold", "SO");
            DevCurrency(cheats.transform, "Gems", "PR");
            DevStatistic(cheats.transform, "SkillRating", "Skill Rating");
            DevStatistic(cheats.transform, "Wins", "Wins");
            Button reset = DevButton("ResetCampaign", cheats.transform, "DevResetCampaign");
            UnityEventTools.AddPersistentListener(reset.onClick, Add<ResetCampaign>(reset.gameObject).DoReset);

            Button opener = DevButton("Developer", topBar, "DevMenu");
            UnityEventTools.AddPersistentListener(opener.onClick, open.Enable);
            if (!Debug.isDebugBuild)
            {
                Add<EnableOnDev>(opener.gameObject);
                return;
            }

            DeveloperOptions(menu.transform, campaign);
            GameObject developer = Make("Developer", canvas);
            UnityEventTools.AddPersistentListener(SerializedField<UnityEngine.Events.UnityEvent>(
                Add<ActionOnKey>(developer, "key", KeyCode.F2), "onPress"), open.Toggle);

            LocalizedTextSetter production = DevText("ProductionTitle", topBar, "DevProductionTitle");
            production.gameObject.SetActive(false);
            UnityEventTools.AddPersistentListener(SerializedField<UnityEngine.Events.UnityEvent>(
                Add<EventIfDeveloperOptionSet>(developer, "option", Option("UseProdInDebug")), "evt"), Add<ToggleActive>(production.gameObject).Enable);
        }

        /// <summary>
        /// A development build's part of the menu: the forced tutorials, the PlayFab title, a new device identity, the IP override,
        /// the AI deck and map for the next battle, the campaign's levels with the way into the chosen one's battle, and the tutorial turned off.
        /// </summary>
        private static void DeveloperOptions(Transform menu, CampaignData campaign)
        {
            GameObject options = Make("Options", menu);
            GameObject forceTutorials = Make("ForceTutorials", options.transform);
            DevText("Label", forceTutorials.transform, "DevForceTutorials");
            Toggle toggle = Add<Toggle>(forceTutorials);
            UnityEventTools.AddPersistentListener(toggle.onValueChanged,
                Add<PlayFabMatchmakingSetter>(forceTutorials, "obj", Option("ForceTutorials"), "toggle", toggle).ToggleChanged);

            GameObject radio = Prefab("DevRadio");
            Add<DevButtonReference>(radio, "button", Add<Button>(radio), "Text", Add<Text>(Make("Text", radio.transform)));
            GameObject title = Make("Title", options.transform);
            DevText("Label", title.transform, "DevTitle");
            Add<PlayFabDataSourceSwitcher>(title, "setter", Singletons.ExternalMainInstance.Get<PlayFabDataSourceSetter>(),
                "sources", new[] { Asset<PlayFabDataSource>("Data/PlayFab/Debug"), Asset<PlayFabDataSource>("Data/PlayFab/Prod") }, "radioPrefab", radio);

            Button resetPlayer = DevButton("ResetPlayer", options.transform, "DevResetPlayer");
            UnityEventTools.AddPersistentListener(resetPlayer.onClick, Add<ResetPlayer>(resetPlayer.gameObject).Reset);

            TMP_InputField ip = DevField("Ip", options.transform, "DevIpOverride");
            Add<IpField>(ip.gameObject, "toggle", Add<Toggle>(Make("Use", ip.transform.parent)));

            GameObject deck = Prefab("DevAiDeck");
            Add<SelectableButton>(deck, "selectedColor", Color.green, "unselectedColor", Color.white, "image", Add<Image>(deck),
                "text", Add<TextMeshProUGUI>(Make("Text", deck.transform)), "button", Add<Button>(deck));
            GameObject decks = Make("AiDecks", options.transform);
            DevText("Label", decks.transform, "DevAiDecks");
            Add<AiSelect>(decks, "deckSelectParent", Make("List", decks.transform).AddComponent<RectTransform>(), "selectEntryPrefab", deck);

            GameObject map = DevEntry<MapSelectionEntry>("DevMap", "label");
            GameObject maps = Make("Maps", options.transform);
            DevText("Label", maps.transform, "DevMaps");
            Add<MapSelection>(maps, "parent", Make("List", maps.transform).transform, "entryPrefab", map, "maps", Asset<MapCollection>(DeveloperData + "Maps"));

            // A level of the campaign, chosen from the list, is played in the campaign mode (its battle server started in that mode).
            GameObject level = DevEntry<CampaignSelectionEntry>("DevCampaignLevel", "title");
            GameObject levels = Make("Campaign", options.transform);
            DevText("Label", levels.transform, "DevCampaign");
            Add<CampaignSelection>(levels, "parent", Make("List", levels.transform).transform, "data", campaign, "entryPrefab", level, "tutorialCollection", Tutorials());
            Button play = DevButton("Play", levels.transform, "DevCampaignPlay");
            UnityEventTools.AddPersistentListener(play.onClick,
                Add<JoinBattle>(play.gameObject, "mode", Asset<GameMode>("Data/GameModes/Campaign"), "showCancelButton", true).Join);

            Button hideTutorial = DevButton("HideTutorial", options.transform, "DevHideTutorial");
            UnityEventTools.AddPersistentListener(hideTutorial.onClick, Add<MetaGameTutorialForceHide>(hideTutorial.gameObject).ForceHide);
        }

        /// <summary>An entry of a list of the options: a button, its background white or, selected, green, and its label.</summary>
        private static GameObject DevEntry<T>(string name, string label) where T : Component
        {
            GameObject entry = Prefab(name);
            Add<Button>(entry);
            Add<T>(entry, "normalColor", Color.white, "selectedColor", Color.green, "background", Add<Image>(entry), label, Add<Text>(Make("Text", entry.transform)));
            return entry;
        }

        /// <summary>A currency's amount, set by editing it.</summary>
        private static void DevCurrency(Transform parent, string name, string currency)
        {
            TMP_InputField field = DevField(name, parent, "Dev" + name);
            var modify = Add<ModifyPlayerCurrency>(field.gameObject, "currencyKey", currency);
            ShowsText(modify.OnValueChangeString, field);
            UnityEventTools.AddPersistentListener(field.onEndEdit, modify.SetCurrency);
        }

        /// <summary>A statistic's value, set by editing it.</summary>
        private static void DevStatistic(Transform parent, string name, string statistic)
        {
            TMP_InputField field = DevField(name, parent, "Dev" + name);
            var modify = Add<ModifyPlayerStatistics>(field.gameObject, "statisticsKey", statistic);
            ShowsText(modify.OnValueChangeString, field);
            UnityEventTools.AddPersistentListener(field.onEndEdit, modify.SetStatistics);
        }

        /// <summary>An event's string shown in an input field, as its text.</summary>
        private static void ShowsText(StringEvent evt, TMP_InputField field)
        {
            typeof(SerializableEventBase).GetField("_serializedSubscribers", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(evt,
                new SerializableDelegate[] { new SerializableAction<string> { Object = field, MemberName = "set_text", Arguments = new[] { new Variant(typeof(string), null) } } });
        }

        private static TMP_InputField DevField(string name, Transform parent, string label)
        {
            GameObject row = Make(name, parent);
            DevText("Label", row.transform, label);
            GameObject field = Make("Field", row.transform);
            Add<TextMeshProUGUI>(Make("Text", field.transform));
            return Add<TMP_InputField>(field);
        }

        private static Button DevButton(string name, Transform parent, string label)
        {
            Button button = Add<Button>(Make(name, parent));
            Add<Image>(button.gameObject);
            DevText("Label", button.transform, label);
            return button;
        }

        /// <summary>A text of the developer tools, tagged as such.</summary>
        private static LocalizedTextSetter DevText(string name, Transform parent, string content)
        {
            GameObject go = Make(name, parent);
            Add<TextMeshProUGUI>(go);
            Add<TagDevelopmentOnly>(go);
            return Add<LocalizedTextSetter>(go, "contentId", Content(content));
        }

        /// <summary>The test notification, on the notifications' controller; it schedules itself in development builds.</summary>
        private static void DevNotifications(GameObject notifications)
        {
            Add<LocalNotificationTest>(notifications, "timeBeforeMessage", 60L);
        }

        /// <summary>The gem shop's IAP test keys, which work in development builds: F6 clears the shop, F7 asks for its store again, F8 prints its products.</summary>
        private static void ShopTestKeys(GameObject shop)
        {
            Add<IAPClearUITest>(shop, "key", KeyCode.F6);
            Add<IAPGetNewStoreTest>(shop, "key", KeyCode.F7, "storeIdentifier", Asset<StoreReference>("Data/Stores/GemShop"));
            Add<IAPPrintMetaDataTest>(shop, "key", KeyCode.F8);
        }

        /// <summary>
        /// The battle button: an automatic build's client goes straight into a battle; during the metagame tutorial the button is locked
        /// until the tutorial's last step sends the player back to it.
        /// </summary>
        private static void DevBattleButton(Button battle)
        {
            Add<ClickIfDeveloperOptionSet>(battle.gameObject, "obj", Option("AutomaticBuild"));
            Add<MetaGameLockOnMetaGame>(battle.gameObject);
            Add<MetaGameUnlockAfterState>(battle.gameObject, "metaTutorialIdForUnlocking", TutorialStep("BattleTab"));
        }

        // ------------------------------------------------------------------ the metagame tutorial (D8)

        private static MetaGameTutorialId TutorialStep(string name) { return Asset<MetaGameTutorialId>(MetaGameTutorialData + name); }

        /// <summary>The scene's main camera, which sees the canvas pixel for pixel: the tutorial's hand is placed through it.</summary>
        private static void MainCamera()
        {
            GameObject view = Make("MainCamera");
            view.tag = "MainCamera";
            Add<Camera>(view).orthographicSize = Screen.height / 2f;
        }

        /// <summary>
        /// The tutorial's controller with its hand, which scales in and out where each step's listener points it, and the tutorial
        /// character it turns off with it.
        /// </summary>
        private static void MetaGameTutorialScene(Transform canvas)
        {
            GameObject character = Make("TutorialCharacter", canvas);
            RectTransform drone = Make("Drone", character.transform).AddComponent<RectTransform>();
            drone.gameObject.SetActive(false);
            RectTransform bubble = Make("Bubble", drone).AddComponent<RectTransform>();
            bubble.gameObject.SetActive(false);
            Add<TutorialCharacterManager>(character, "drone", drone, "droneVisual", Add<Image>(Make("Visual", drone)).GetComponent<RectTransform>(),
                "textBubble", bubble, "text", Add<TextMeshProUGUI>(Make("Text", bubble)));

            GameObject tutorial = Make("MetaGameTutorial", canvas);
            RectTransform area = tutorial.AddComponent<RectTransform>();
            area.sizeDelta = new Vector2(Screen.width, Screen.height);
            RectTransform hand = Make("Hand", tutorial.transform).AddComponent<RectTransform>();
            Transform visual = Make("Visual", hand).transform;
            visual.localScale = Vector3.zero;
            Add<Image>(Make("Image", visual));
            Add<MetaGameHandTweening>(tutorial, "handVisualContainer", visual, "targetScaleUp", 1.2f, "scaleUpOvershootTime", 0.2f,
                "timeToCorrectOvershoot", 0.1f, "scaleDownTime", 0.15f);
            Add<MetaGameHand>(tutorial, "handTransform", hand, "canvasRectTransform", area, "handVisualContainer", visual);
            TutorialCollection campaign = Tutorials();
            Add<MetaGameTutorialController>(tutorial, "tutorialCharacterManager", character.GetComponent<TutorialCharacterManager>(),
                "tutorialIds", new[] { "RosterTab", "TurretCard", "UpgradeButton", "BattleTab" }.Select(TutorialStep).ToArray(),
                "minimumCompletionLevelBeforeShowing", 1, "tutorialCompletionLevel", campaign.Tutorials.Length - 1,
                "tutorialToUnlockCardFunctionality", 1, "forceTutorials", Option("ForceTutorials"));
        }

        /// <summary>
        /// A collection card: during the tutorial only the turret card is tapped, which points the hand at it and moves on to the upgrade;
        /// the others wait for the last step. The hand goes as soon as another tab is chosen.
        /// </summary>
        private static void TutorialTurretCard(GameObject card)
        {
            GameObject listener = Prefab("TurretCardTutorialListener");
            listener.AddComponent<RectTransform>();
            Add<MetaGameTutorialStateListener>(listener, "tutorialId", TutorialStep("TurretCard"), "setAtRectPosition", true);
            Add<MetaGameHandHiderOnTabChanged>(listener, "menuPrefab", prefabs.transform.Find("RosterMenu").gameObject);
            Add<MetaGameTutorialTurretCard>(card, "turretId", Asset<EntityId>("Data/Towers/laser-turret-building"), "metaTutorialId", TutorialStep("TurretCard"),
                "metaTutorialIdForUnlocking", TutorialStep("BattleTab"), "turretUpgradeTutorialListenerObject", listener);
        }

        /// <summary>
        /// The upgrade window: the hand goes from the card to the upgrade button once the window has slid in, and the upgrade moves the
        /// tutorial on; closed before the upgrade, the tutorial goes back to the card.
        /// </summary>
        private static void TutorialUpgradeWindow(GameObject window, Button upgrade, EmptyEvent upgraded)
        {
            Add<MetaGameConditionalHideUpgradeWindow>(window);
            PersistOn(upgraded, Add<MetaGameTutorialStateListener>(upgrade.gameObject, "tutorialId", TutorialStep("UpgradeButton"), "setAtRectPosition", true,
                "induceDelayBeforeShowing", true, "delayBeforeShowing", 0.4f).AdvanceTutorial);
            PersistOn(window.GetComponent<PopupRegistration>().OnHide, Add<MetaGameRewinder>(window, "tutorialId", TutorialStep("UpgradeButton")).Rewind);
        }

        /// <summary>A popup over which the tutorial's hand hides while it shows.</summary>
        private static void TutorialPopup(GameObject popup)
        {
            Add<MetaGameHideOnPopUp>(popup);
        }
    }
}

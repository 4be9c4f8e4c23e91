/*
 * Builds the Metagame scene from code, one object and component at a time. BuildMetagame creates
 * the metagame root, then a canvas that holds the top bar, the navigation menus, settings and the
 * toaster, and then calls each menu's scene part before the rejoin and Activate. Some parts hand
 * values to later ones: the top bar's transform goes to SettingsScene, and HomeScene's campaign
 * data goes to DevScene. MetagamePopups and BuildTooltips collect what the menu parts contribute,
 * so each part's popups and tooltip contents come from the same files that build its scene
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Tutorial.MetaGameTutorial;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Metagame.Menus;
using Assets.Scripts.UI.Tooltip;
using Assets.Scripts.Utilities.Properties;
using RalneVia.SingletonSystem;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The Metagame scene: the metagame system, the top bar with the player's name, level, XP and currencies, the menus under
    /// the navigation bar (MenuLoader) and the toaster. Each menu, and the popups and scene objects that go with it, comes from
    /// its own part of the bootstrap. The tooltips, like the popups, are built once with Startup's canvas.
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// The order of calls matters: SettingsScene needs the top bar's transform, and DevScene
        /// needs the campaign that HomeScene returns.
        /// </summary>
        private static void BuildMetagame()
        {
            MainCamera();
            GameObject metagame = Make("Metagame");
            Add<MetagameBinder>(metagame);
            Add<MetagameSystem>(metagame);
            // Each field takes a placeholder id looked up by name. PlayerCurrentXp is also the
            // placeholder that the top bar's PlayerXpDisplay reads.
            Add<MetagameLocalization>(metagame, "playerNameId", Placeholder("PlayerName"), "playerMmrId", Placeholder("PlayerMmr"),
                "playerLevelId", Placeholder("PlayerLevel"), "playerCurrentXpId", Placeholder("PlayerCurrentXp"), "playerNextLevelXpId", Placeholder("PlayerNextLevelXp"),
                "playerFreeBuildersId", Placeholder("PlayerFreeBuilders"), "playerMaxBuildersId", Placeholder("PlayerMaxBuilders"),
                "playerSoftCurrencyId", Placeholder("PlayerSoftCurrency"), "playerPremiumCurrencyId", Placeholder("PlayerPremiumCurrency"));

            GameObject canvas = Make("MetagameCanvas");
            Add<Canvas>(canvas);
            Add<GraphicRaycaster>(canvas);
            Add<UICoordinator>(canvas);
            Transform topBar = BuildTopBar(canvas.transform);
            BuildMenus(canvas.transform);
            SettingsScene(canvas.transform, topBar);

            // The toast is a prefab that ToasterManager instantiates, with maxServingSize 3 and
            // toastAge 2. The localization manager is fetched from the singleton system while the
            // scene is built, so it has to be registered before BuildMetagame runs.
            GameObject toast = Prefab("Toast");
            Add<TextMeshProUGUI>(toast);
            Add<LocalizedTextSetter>(toast, "contentId", Content("Dynamic"));
            Add<ToasterManager>(Make("Toaster", canvas.transform), "servingPlate", Make("Plate", canvas.transform).transform, "maxServingSize", 3,
                "toastAge", 2f, "localizationManager", Singletons.ExternalMainInstance.Get<Assets.External.Localization.Scripts.Localization.Core.LocalizationManager>(),
                "toastPrefab", toast);

            // These calls run after the shared canvas pieces exist, because each one parents its
            // objects under the same canvas transform.
            RosterScene(canvas.transform);
            CampaignData campaign = HomeScene(canvas.transform);
            ShopScene(canvas.transform);
            SocialScene(canvas.transform);
            DevScene(canvas.transform, campaign);
            JoinMetagame();
            Activate();
        }

        /// <summary>The popups of the metagame's menus, kept by the popup manager of Startup.</summary>
        private static IEnumerable<GameObject> MetagamePopups()
        {
            // The popups are returned in this order: settings, roster, home, shop, social.
            return SettingsPopups().Concat(RosterPopups()).Concat(HomePopups()).Concat(ShopPopups()).Concat(SocialPopups());
        }

        /// <summary>
        /// Builds the top bar's labels, XP display and level button, and returns the bar's
        /// transform so SettingsScene can attach to it.
        /// </summary>
        private static Transform BuildTopBar(Transform canvas)
        {
            GameObject bar = Make("TopBar", canvas);
            Add<CanvasGroup>(bar);
            Add<TopBar>(bar);
            Text("Name", bar.transform, Content("TopBarName"));
            Text("Level", bar.transform, Content("PlayerLevelLabel"));
            Text("Gold", bar.transform, Content("TopBarGold"));
            Text("Gems", bar.transform, Content("TopBarGems"));
            Text("Xp", bar.transform, Content("TopBarXp"));
            Add<PlayerXpDisplay>(bar, "playerXpPlaceholderId", Placeholder("PlayerCurrentXp"), "xpForNextLevel", Placeholder("XpBarTarget"),
                "xpBar", Add<Image>(Make("XpBar", bar.transform)), "levelIcon", Make("LevelIcon", bar.transform).transform);
            ThemedButton levelInfo = Button("LevelInfo", bar.transform);
            // The TooltipHelper sits on the button's own object, so a click shows the Level
            // tooltip aligned below the button.
            UnityEventTools.AddPersistentListener(levelInfo.onClick, Add<TooltipHelper>(levelInfo.gameObject, "tooltipTemplate", Asset<HeaderAndBodyTooltipTemplate>("Data/Tooltips/Level"),
                "tooltipAlignment", TooltipAlignment.BOTTOM).ShowTooltip);
            return bar.transform;
        }

        /// <summary>
        /// The navigation bar: a MenuButton per menu prefab, the battle menu first shown.
        /// </summary>
        private static void BuildMenus(Transform canvas)
        {
            // A single MenuButton prefab serves every menu. The Button sits on a Hitbox child, and
            // the label's TextMeshProUGUI doubles as cardText. A selected button moves by 20 and
            // scales to 1.2, lerped at speed 10.
            GameObject button = Prefab("MenuButton");
            var label = Text("Label", button.transform);
            Add<MenuButton>(button, "label", label, "button", Add<Button>(Make("Hitbox", button.transform)),
                "icon", Add<Image>(Make("Icon", button.transform)), "cardText", label.GetComponent<TextMeshProUGUI>(),
                "backgroundImage", Add<Image>(button), "selectedOffset", 20f, "selectedScale", 1.2f, "lerpSpeed", 10f);

            // The list order is shop, roster, battle, social. HomeMenu's object is both
            // initialMenu and battleCanvasObject, and RosterMenu's object is rosterCanvasObject.
            GameObject shop = ShopMenu(), roster = RosterMenu(), battle = HomeMenu(), social = SocialMenu();
            var menus = new Reorderable_GameObject { List = new List<GameObject> { shop, roster, battle, social } };

            // The navigation bar gets its own Canvas, and its raycaster is passed to MenuLoader.
            // The same transform serves as both buttonParent and navBarParent.
            GameObject navBar = Make("NavigationBar", canvas);
            Add<Canvas>(navBar);
            Add<MenuLoader>(Make("Menus", canvas), "menuParent", Make("MenuParent", canvas).transform, "buttonParent", navBar.transform,
                "navBarParent", navBar.transform, "navBarRaycaster", Add<GraphicRaycaster>(navBar), "slideSpeed", 10f,
                "menuPrefabs", menus, "buttonPrefab", button, "initialMenu", battle, "rosterCanvasObject", roster, "battleCanvasObject", battle,
                "rosterScreenTutorialListener", TabListener("RosterTabListener", "RosterTab"),
                "battleScreenTutorialListener", TabListener("BattleTabListener", "BattleTab"));
        }

        /// <summary>A menu prefab: what MenuLoader instantiates and slides in when its button is tapped.</summary>
        private static GameObject MenuPrefab(string name, string label)
        {
            GameObject menu = Prefab(name);
            // A RectTransform is added before the Menu component, so the prefab can be laid out as
            // UI.
            menu.AddComponent<RectTransform>();
            Add<Menu>(menu, "label", Content(label));
            return menu;
        }

        private static GameObject TabListener(string name, string tutorialId)
        {
            GameObject listener = Prefab(name);
            // The id path is built from the argument; for example, "RosterTab" becomes
            // Data/Tutorial/MetaGame/RosterTab.
            Add<MetaGameTutorialStateListener>(listener, "tutorialId", Asset<MetaGameTutorialId>("Data/Tutorial/MetaGame/" + tutorialId),
                "setAtRectPosition", true);
            return listener;
        }

        private static void BuildTooltips(Transform canvas)
        {
            GameObject container = Make("Tooltip", canvas);
            GameObject bubble = Make("Bubble", container.transform);
            GameObject text = Make("TextTooltip", bubble.transform);
            // Every content object is a child of Bubble. The list starts with the plain text and
            // header-and-body contents, followed by the roster and home menus' contents.
            var contents = new List<TooltipContent> { Add<TextTooltipContent>(text, "text", Text("Text", text.transform)) };
            GameObject headerAndBody = Make("HeaderAndBodyTooltip", bubble.transform);
            contents.Add(Add<HeaderAndBodyTooltipContent>(headerAndBody, "headerText", Text("Header", headerAndBody.transform), "bodyText", Text("Body", headerAndBody.transform)));
            contents.AddRange(RosterTooltips(bubble.transform));
            contents.AddRange(HomeTooltips(bubble.transform));
            // Adding an Image gives the bubble a RectTransform, which is why the cast of its
            // transform holds.
            Add<TooltipManager>(Make("Tooltips", canvas), "TooltipContentObjects", contents, "tooltipContainer", container.transform,
                "tooltipBubble", (RectTransform)Add<Image>(bubble).transform, "pointer", Make("Pointer", container.transform).transform);
        }
    }
}

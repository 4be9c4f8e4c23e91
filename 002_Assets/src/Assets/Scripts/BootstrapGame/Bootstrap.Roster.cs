/*
 * Builds the roster menu, its popups and its scene-wide pieces from code. Each component's
 * serialized fields are filled from name and value pairs, and click handlers are added as
 * persistent listeners so the wiring is saved with the objects. RosterMenu makes three card
 * prefabs through RosterCard, and the non-interactive display card is shared by the drag view and
 * the swap preview. RosterPopups lazily yields the upgrade window and then the upgrade-info popup.
 * RosterScene adds timers, pools, the XP flight and the level-up popup under the canvas, and looks
 * the top bar's XP bar up by path, so that bar must already exist.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Asset.Scripts.UI.UpgradeInfoModal;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Funding;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Experience;
using Assets.Scripts.Metagame.Selection;
using Assets.Scripts.Pooling;
using Assets.Scripts.Reactive;
using Assets.Scripts.UI;
using Assets.Scripts.UI.DragDrop;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.Dragging;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.RarityMapping;
using Assets.Scripts.UI.Tooltip;
using Assets.Scripts.UI.Tweens;
using Assets.Scripts.UI.UpgradeInfoModal;
using Assets.Scripts.Utilities;
using Spine.Unity;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The roster menu: the card collection with its sorting and quick stats, the deck selector and deck slots with drag and drop, the upgrade window, and the XP popups (U3 to U6).
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// Sets how much RosterCard builds. Display stops after the views, and Deck adds the
        /// empty-slot text. Deck and Collection both get the tap, drag and snap parts, but only
        /// Collection gets the quick stats handlers and the tutorial hook.
        /// </summary>
        private enum CardUse { Collection, Deck, Display }

        /// <summary>
        /// The deck slots and the deck selector above the collection, which scrolls sideways through the found, not-found and locked
        /// cards; a card is dragged (upwards, sideways drags scroll) between the collection and the deck through the drag view.
        /// </summary>
        private static GameObject RosterMenu()
        {
            GameObject menu = MenuPrefab("RosterMenu", "MenuRoster");
            Transform root = menu.transform;
            // The three card prefabs are built once here: the collection card, the deck slot, and
            // the non-interactive display card used both while dragging and for the remover's swap
            // preview.
            GameObject card = RosterCard("Card", CardUse.Collection), slot = RosterCard("DeckCard", CardUse.Deck), shown = RosterCard("ShownCard", CardUse.Display);

            GameObject drag = Make("DragView", root);
            drag.AddComponent<RectTransform>();
            // While dragging, the drag view shows the display card, with a Shadow child created
            // here.
            Add<EntityDragView>(drag, "shadow", Make("Shadow", drag.transform).transform, "cardPrefab", shown);
            // The same DragView instance goes to both deployers below, so the deck and the
            // collection share one drag. The 150 snap radius and the lerp, fade and hide values
            // are passed to it unchanged.
            var dragView = Add<DragView>(drag, "snapRadius", 150f, "lerpSpeed", 20f, "snappingControlFade", 0.5f, "controlFadeLerp", 10f, "hideAnimationTime", 0.25f);

            // The deck's slots in a row above the collection, whose sections and cards are lined up side by side.
            GameObject deck = Make("Deck", root);
            // Moves the deck 300 units up from its anchor, above the collection.
            deck.AddComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
            // The deck's deployer spawns deck slot prefabs and is marked as a snap target for
            // cards brought from the collection.
            Add<EntityCardDeployer>(deck, "dragView", dragView, "snapTarget", true, "prefab", slot);
            // EntityDecks puts the deck's cards under the Slots row, which spaces them 20 units
            // apart.
            var decks = Add<EntityDecks>(deck, "towerParent", RosterRow("Slots", deck.transform));

            // The deck selector is given this toggle as its prefab, and the selector object itself
            // carries the ToggleGroup.
            GameObject toggle = Prefab("DeckToggle");
            Add<Image>(toggle);
            Add<Toggle>(toggle);
            Text("Label", toggle.transform, "RosterDeck");
            GameObject selector = Make("DeckSelector", root);
            Add<ToggleGroup>(selector);
            Add<DeckSelector>(selector, "selectorPrefab", toggle);

            GameObject collection = Make("Collection", root);
            GameObject content = Make("Content", collection.transform), cards = Make("Selection", content.transform);
            // The scroll rect moves Content, which holds the Selection object with every card row.
            Add<ScrollRect>(collection, "content", content.AddComponent<RectTransform>());
            // Selection is itself a row, so its children stand side by side in the order they are
            // created.
            RosterRow(cards);
            // Creation order fixes sibling order and so layout order: Found, the not-found
            // divider, NotFound and the locked divider come first. The Locked row is only made
            // later, inside the EntitySelection call, which keeps it after the locked divider;
            // moving it earlier would reorder the collection.
            Transform found = RosterRow("Found", cards.transform), notFoundDivider = Make("NotFoundDivider", cards.transform).transform;
            Transform notFound = RosterRow("NotFound", cards.transform), lockedDivider = Make("LockedDivider", cards.transform).transform;
            // The scroll handler gets both dividers, the collection label and the two texts that
            // label can show: the collection text and the to-be-found text.
            var scroll = Add<CollectionScrollHandler>(collection, "notFoundContentDivider", notFoundDivider, "lockedContentDivider", lockedDivider,
                "collectionLabel", Text("CollectionLabel", root, "RosterCollection"), "collectionContent", Content("RosterCollection"),
                "toBeFoundContent", Content("RosterToBeFound"));
            // The collection's deployer proxies drags into the shared drag view along Vector2.up
            // with a dragProxyDot of 0.5. For unit vectors that dot is the cosine of 60 degrees: a
            // drag 45 degrees off vertical gives about 0.71, and one 80 degrees off gives about
            // 0.17.
            Add<EntityCardDeployer>(cards, "dragProxying", true, "dragProxyDot", 0.5f, "dragProxyDirection", Vector2.up, "blockWhileInDeck", true,
                "snapTarget", true, "dragView", dragView, "scrollHandler", scroll, "prefab", card);
            Button sort = Add<Button>(Make("SortButton", root));
            // The sort label starts on the cost text, which matches the first of the three entries
            // in sortTypeEntries. The found and total placeholders are filled into the UnitsFound
            // text, and the cost and minimum ship level stats are taken from their assets.
            var selection = Add<EntitySelection>(cards, "costStat", StatAsset("EnergyCost"), "foundContent", found, "notFoundContent", notFound,
                "lockedContent", RosterRow("Locked", cards.transform), "notFoundContentDivider", notFoundDivider.gameObject, "lockedContentDivider", lockedDivider,
                "minimumShipReqStat", StatAsset("MinimumShipLevel"), "sortButtonText", Text("Label", sort.transform, "RosterSortCost"),
                "sortTypeEntries", new[] { Sorting(SortType.Cost, "RosterSortCost"), Sorting(SortType.Name, "RosterSortName"), Sorting(SortType.Rarity, "RosterSortRarity") },
                "unitsFoundText", Text("UnitsFound", root, "RosterUnitsFound"), "excludeInDeckCards", true,
                "foundUnitsPlaceholder", Placeholder("RosterFoundUnits"), "totalUnitsPlaceholder", Placeholder("RosterTotalUnits"));
            // Because it is persistent, the sort button keeps calling the selection once the
            // object is serialized.
            UnityEventTools.AddPersistentListener(sort.onClick, selection.SortingButtonPressed);

            // The Display preview starts inactive. The remover gets it as its display and as the
            // parent for swap previews made from the display card, together with the decks and the
            // selection.
            GameObject remover = Make("Remover", root), preview = Make("Display", remover.transform);
            preview.SetActive(false);
            Add<EntityEntryRemover>(remover, "decks", decks, "selection", selection, "swapPreviewParent", preview.transform, "swapPreviewPrefab", shown, "display", preview);
            return menu;
        }

        /// <summary>
        /// An entity card with its views (level, energy cost, lock, rarity frame, card count). The collection's and the deck's cards are
        /// tapped (the upgrade window), dragged and dropped onto; a long press on a collection card shows its quick stats until released.
        /// </summary>
        private static GameObject RosterCard(string name, CardUse use)
        {
            GameObject card = Prefab(name);
            Transform t = card.AddComponent<RectTransform>();
            Image icon = Picture("Icon", t);
            GameObject energy = Make("Energy", t), locked = Make("Locked", t), count = Make("Count", t);
            Add<Image>(locked);
            // Only deck slots get an Empty text; the other uses pass null. The tooltip anchor is a
            // child of the card, and it is where the quick stats tooltip is positioned.
            var entry = Add<EntitySelectionEntry>(card, "card", icon, "emptyText", use == CardUse.Deck ? Text("Empty", t) : null,
                "emptyLabel", Content("RosterEmptySlot"), "tooltipTemplate", Asset<QuickStatsTooltipTemplate>("Data/Roster/QuickStatsTooltip"),
                "tooltipPosition", Make("TooltipAnchor", t).transform);
            Add<EntityLevelDisplay>(card, "label", Text("Level", t), "labelId", Content("RosterCardLevel"));
            // The cost text takes Dynamic content. The Energy object serves as the cost's
            // container and as the parent of the energy icon that the locked display receives.
            Add<EntityEnergyCostDisplay>(card, "cost", Text("Cost", energy.transform, "Dynamic"), "costStat", StatAsset("EnergyCost"), "costContainer", energy);
            Add<EntityLockedDisplay>(card, "lockedDisplay", locked, "energyIcon", Picture("Icon", energy.transform).gameObject);
            Add<CardRarityDisplay>(card, "frameImage", Picture("Frame", t), "frameMapping", Asset<RarityFrameMapping>("Data/Roster/RarityFrames"));
            // The count display gets the UpgradeCardCost stat along with the owned and needed
            // placeholders used in its count text.
            Add<CardCountDisplay>(card, "cardCountText", Text("Text", count.transform, "RosterCardCount"), "_cardCountBar", Picture("Bar", count.transform),
                "arrow", Picture("Arrow", count.transform), "display", count, "updateCardCost", StatAsset("UpgradeCardCost"),
                "ownedCards", Placeholder("RosterOwnedCards"), "neededCards", Placeholder("RosterNeededCards"));
            // A display card ends here with its views only: it has no button, drag handler, snap
            // target or long press, so it starts no interaction.
            if (use == CardUse.Display)
            {
                return card;
            }

            // The in-deck marker is added disabled. It is given grey for an entry in the deck and
            // white otherwise, and the icon to tint.
            Add<EntityInDeckMarker>(card, "entry", entry, "inDeckColor", Color.grey, "normalColor", Color.white, "image", icon).enabled = false;
            Add<CanvasGroup>(card);
            // A tap first opens the upgrade window and then calls the entry's Click, because
            // persistent listeners run in the order they are added.
            Button button = Add<Button>(card);
            Add<DragHandler>(card);
            var longPress = Add<LongPressHandler>(card);
            Add<EntitySnapTarget>(card);
            var upgrade = Add<SpawnUpgradeWindow>(card, "entity", entry, "popupId", Asset<PopupID>("Data/Popups/UpgradeWindow"));
            UnityEventTools.AddPersistentListener(button.onClick, upgrade.ShowPopup);
            UnityEventTools.AddPersistentListener(button.onClick, entry.Click);
            if (use == CardUse.Collection)
            {
                // Only collection cards show quick stats. The long press opens the tooltip, and
                // PointerDelegate's onPointerUp event, read by reflection, closes it.
                PersistOn(longPress.OnLongPress, entry.ShowQuickStatsTooltip);
                PersistOn(SerializedField<PointerEvent>(Add<PointerDelegate>(card), "onPointerUp"), entry.HideQuickStatsTooltip);
                TutorialTurretCard(card);
            }
            return card;
        }

        /// <summary>A row whose cards stand side by side.</summary>
        private static Transform RosterRow(string name, Transform parent) { return RosterRow(Make(name, parent)); }

        /// <summary>
        /// Adds a RectTransform and a horizontal layout with 20 units between children, and returns
        /// the transform so callers can use it as a parent.
        /// </summary>
        private static Transform RosterRow(GameObject row)
        {
            Transform t = row.AddComponent<RectTransform>();
            Add<HorizontalLayoutGroup>(row).spacing = 20;
            return t;
        }

        /// <summary>
        /// Pairs a sort type with the content id of the text its button shows.
        /// </summary>
        private static SortTypeEntry Sorting(SortType type, string label)
        {
            return new SortTypeEntry { SortType = type, SortButtonContent = Content(label) };
        }

        /// <summary>The upgrade window that a card's tap opens, and the upgrade-info popup that its upgrade button opens over it.</summary>
        private static IEnumerable<GameObject> RosterPopups()
        {
            // The rarity mapping is the same asset the cards' frames use. Because this method is
            // an iterator, nothing here runs until the caller enumerates it.
            RarityFrameMapping rarities = Asset<RarityFrameMapping>("Data/Roster/RarityFrames");
            GameObject window = RosterPopup("UpgradeWindow", PopupLayer.Middle);
            Transform t = window.transform;
            Add<LevelDisplay>(window, "levelLabel", Text("Level", t, "RosterCardLevel"));
            Add<WindowTitleDisplay>(window, "turretTitle", Text("Title", t));
            Add<TurretIconDisplay>(window, "turretImage", Picture("Icon", t));
            Add<TurretDescriptionDisplay>(window, "descriptionText", Text("Description", t));
            Add<CardRarityTextDisplay>(window, "text", Text("Rarity", t), "mapping", rarities);
            // The window's bars use the plain stat bar prefab; the info popup below uses an
            // animated prefab limited to improved stats.
            Add<StatBarsDisplay>(window, "statBarGroup", Make("Stats", t).transform, "statBarPrefab", RosterStatBar("StatBar", false));
            // The wait timer receives the UpgradeTime stat together with the hours, minutes and
            // seconds placeholders its text uses.
            Add<WaitTimerDisplay>(window, "hoursId", Placeholder("Hours"), "minutesId", Placeholder("Minutes"), "secondsId", Placeholder("Seconds"),
                "upgradeTimeStat", StatAsset("UpgradeTime"), "upgradeTimeText", Text("WaitTime", t, "RosterUpgradeTime"));
            // The window shows the next upgrade's XP; the returned object isn't needed here.
            RosterXpReward(window);

            // The upgrade button with its cost, the hit zone over it that tells how many cards are missing, and the max level sign in its place.
            GameObject upgrade = Make("Upgrade", t);
            Button upgradeButton = Add<Button>(Make("Button", upgrade.transform));
            Text("Label", upgradeButton.transform, "RosterUpgrade");
            // NotEnoughCards is a separate button next to the upgrade button. Its click shows the
            // missing-cards tooltip, for which the cost display holds both the singular and plural
            // texts.
            Button hitZone = Add<Button>(Make("NotEnoughCards", upgrade.transform));
            Add<FundsChecker>(upgrade);
            // The cost display gets the gold, card and XP costs, the upgrade button, the tooltip
            // template and hit zone, and the max level text it can show instead.
            var cost = Add<UpgradeCostDisplay>(upgrade, "button", upgradeButton, "upgradeCostStat", StatAsset("UpgradeCost"), "upgradeCardCostStat", StatAsset("UpgradeCardCost"),
                "upgradeXpStat", StatAsset("UpgradeXP"), "costDisplay", Text("Cost", upgradeButton.transform, "RosterUpgradeCost"), "upgradeCost", Placeholder("RosterUpgradeCost"),
                "notEnoughCardsId", Content("RosterNotEnoughCards"), "notEnoughCardsSingularId", Content("RosterNotEnoughCardsSingular"),
                "tooltipTemplate", Asset<TextTooltipTemplate>("Data/Roster/NotEnoughCardsTooltip"), "notEnoughCardsTooltipHitzone", hitZone.gameObject,
                "maxLevelIndicator", Text("MaxLevel", upgrade.transform, "RosterMaxLevel").gameObject);
            var upgradeAction = Add<UpgradeEntityAction>(upgrade);
            var upgradeInfo = Add<SpawnUpgradeInfo>(upgrade, "popupId", Asset<PopupID>("Data/Popups/UpgradeInfo"));
            // canAfford is read by reflection from the cost display. Its OnPress event is where
            // the upgrade is hung, because the upgrade button's click only reaches cost.Press.
            EmptyEvent canAfford = SerializedField<EntityButtonState>(cost, "canAfford").OnPress;
            // Registered in this order: the upgrade on the next frame, then the tutorial hooks,
            // then the opening of the info popup.
            PersistOn(canAfford, upgradeAction.UpgradeNextFrame);
            TutorialUpgradeWindow(window, upgradeButton, canAfford);
            PersistOn(canAfford, upgradeInfo.ShowPopup);
            UnityEventTools.AddPersistentListener(upgradeButton.onClick, cost.Press);
            UnityEventTools.AddPersistentListener(hitZone.onClick, cost.ShowNotEnoughCardsTooltip);
            Add<CostDisplayUpdater>(window, "cost", cost, "upgradeInfo", upgradeInfo);
            // The window is yielded before the info popup is built, so if enumeration stops here,
            // the info popup never exists.
            yield return window;

            // The upgraded card slides in with its improved stats and the XP it brings.
            GameObject info = RosterPopup("UpgradeInfo", PopupLayer.Top);
            t = info.transform;
            // The upgraded card's icon sits under Card. The card animator is set to move it to x
            // -200 in 0.25 s and back in 0.25 s, with entrance and punch scales of 1.2 and 1.1.
            Transform upgraded = Make("Card", t).transform;
            LocalizedTextSetter title = Text("Title", t, "RosterUpgradedTitle");
            Add<UpgradeInfoTitleTextAnimator>(info, "targetScaleUpScale", 1.2f, "timeToReachScaleUpScale", 0.1f, "timeToReachNormalScale", 0.1f, "textTransform", title.transform);
            Add<UpgradedTitleDisplay>(info, "turretTitle", title, "cardType", Placeholder("RosterCardType"));
            Add<TurretIconDisplay>(info, "turretImage", Picture("Icon", upgraded));
            Add<UpgradeInfoCardAnimator>(info, "targetPunchUpScale", 1.1f, "tweenTime", 0.5f, "targetXPos", -200f, "timeToReachTargetXPos", 0.25f,
                "timeToReturnToNormal", 0.25f, "targetEntrancePunchUpScale", 1.2f, "timeToReachEntranceScale", 0.2f, "timeToNormalize", 0.1f, "targetTransform", upgraded);
            // improvedOnly limits this group to stats that improve, and its bars come from the
            // animated prefab.
            Add<StatBarsDisplay>(info, "statBarGroup", Make("Stats", t).transform, "statBarPrefab", RosterStatBar("UpgradedStatBar", true), "improvedOnly", true);
            // The XP object returned by RosterXpReward is this tween's target, scaled to 1.3 and
            // back.
            Add<TargetedScaleTween>(info, "targetScaleUpScale", 1.3f, "timeToReachScaleUpScale", 0.15f, "timeToReachNormalScale", 0.15f, "timeToHide", 0.2f,
                "targetTransform", RosterXpReward(info).transform);
            // The animation controller's start is hung on the popup's OnShow event, read from the
            // PopupRegistration that Popup leaves on it.
            PersistOn(info.GetComponent<PopupRegistration>().OnShow, Add<UpgradeInfoAnimatorController>(info).StartAnimationOfUpgrade);
            TutorialPopup(info);
            yield return info;
        }

        /// <summary>A popup that shows an entry set on it (EntitySelectionEntryObject), with a close button.</summary>
        private static GameObject RosterPopup(string name, PopupLayer layer)
        {
            // The name doubles as the popup id. The close button's listener is the HideMyself of
            // the PopupRegistration that Popup leaves on the object.
            GameObject popup = Popup(name, name, layer);
            var registration = popup.GetComponent<PopupRegistration>();
            Add<EntitySelectionEntryObject>(popup);
            Button close = Add<Button>(Make("Close", popup.transform));
            Text("Label", close.transform, "RosterClose");
            UnityEventTools.AddPersistentListener(close.onClick, registration.HideMyself);
            return popup;
        }

        /// <summary>The XP that the entry's next upgrade gives.</summary>
        private static GameObject RosterXpReward(GameObject popup)
        {
            GameObject xp = Make("Xp", popup.transform);
            // The display sits on the popup, not on the Xp child. The child is its xpParent and
            // holds the text, and it is returned so callers can animate it. RelativeLevel.Next
            // points the display at the next level's XP.
            Add<XPRewardDisplay>(popup, "xpRewardStat", StatAsset("UpgradeXP"), "xpRewardText", Text("Text", xp.transform, "RosterXpReward"),
                "xpRewardId", Placeholder("RosterXpReward"), "relativeLevel", RelativeLevel.Next, "xpParent", xp);
            return xp;
        }

        /// <summary>A stat's value at the entry's level and its gain at the next; the upgrade-info popup's bars pop in one after another.</summary>
        private static StatBar RosterStatBar(string name, bool animated)
        {
            GameObject bar = Prefab(name);
            Transform t = bar.AddComponent<RectTransform>();
            Image icon = Picture("Icon", t);
            LocalizedTextSetter statName = Text("Name", t), value = Text("Value", t), gain = Text("Upgrade", t);
            var statBar = Add<StatBar>(bar, "upgradeValueId", Content("RosterStatUpgrade"), "icon", icon, "background", Picture("Background", t),
                "statNameText", statName, "statValueText", value, "statUpgradeValueText", gain);
            // Only the info popup's bars get the status animator, which is handed the icon, name,
            // previous value and gain transforms.
            if (animated)
            {
                Add<UpgradeInfoStatusAnimator>(bar, "iconTransform", icon.transform, "nameTransform", statName.transform, "previousValue", value.transform,
                    "upgradeAmountValue", gain.transform);
            }
            return statBar;
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> RosterModals()
        {
            // Yields nothing, so the roster adds no modal configurations.
            yield break;
        }

        /// <summary>
        /// Outside the menu: the timers the upgrade waits on, the XP that flies from an upgraded card to the top bar's XP bar, and the
        /// level-up popup (the ship's health before and after) that follows a full bar.
        /// </summary>
        private static void RosterScene(Transform canvas)
        {
            // The timers and pools are scene-wide objects added once under the canvas.
            Add<TimerUtility>(Make("Timers", canvas));
            Add<PoolManager>(Make("Pools", canvas));

            // The particle prefab draws through a SpriteRenderer that is handed to
            // AnimatedExperience.
            GameObject particle = Prefab("XpParticle");
            Add<AnimatedExperience>(particle, "rend", Add<SpriteRenderer>(particle));
            GameObject number = Prefab("XpNumber");
            Add<TextMeshProUGUI>(number);
            // The number's LocalizedTextSetter carries the XP-gained content, and the Dynamic
            // placeholder is where the amount goes.
            Add<ExperienceNumericPopUp>(number, "numberText", Add<LocalizedTextSetter>(number, "contentId", Content("RosterXpGained")), "dynamicValueId", Placeholder("Dynamic"));
            GameObject xp = Make("XpPopUp", canvas);
            // canvas.Find with the path TopBar/XpBar returns null if the top bar isn't built yet,
            // so it must come first. The particle pool is given a queue of 5. The number pool is
            // given a queue of 1 with a timeout and a 1 s maximum lifetime.
            Add<PlayerXpPopUp>(xp, "targetLocation", canvas.Find("TopBar/XpBar"), "showNumbers", true,
                "particlePool", Add<ObjectPoolQueue>(Make("Particles", xp.transform), "poolId", Asset<PoolId>("Data/Roster/XpParticlePool"), "prefab", particle, "queueSize", 5),
                "numberPool", Add<ObjectPoolQueue>(Make("Numbers", xp.transform), "poolId", Asset<PoolId>("Data/Roster/XpNumberPool"), "prefab", number,
                    "queueSize", 1, "timeout", true, "maxLifetime", 1f));

            GameObject levelUp = Make("LevelUp", canvas), ui = Make("Ui", levelUp.transform), stats = Make("Stats", ui.transform);
            // The level-up UI starts inactive and is passed to the popup as levelUpUiGameObject.
            ui.SetActive(false);
            Image background = Picture("Background", ui.transform), fade = Picture("FadeToBlack", ui.transform);
            LocalizedTextSetter title = Text("Title", ui.transform, "LevelUpTitle"), level = Text("Level", ui.transform, "LevelUpLevel");
            // Two Spine skeleton graphics, the icon and the particles, each load their own
            // skeleton data asset.
            SkeletonGraphic icon = Add<SkeletonGraphic>(Make("Icon", ui.transform), "skeletonDataAsset", Asset<SkeletonDataAsset>("Data/Roster/LevelUpIcon"));
            SkeletonGraphic particles = Add<SkeletonGraphic>(Make("Particles", ui.transform), "skeletonDataAsset", Asset<SkeletonDataAsset>("Data/Roster/LevelUpParticles"));
            LocalizedTextSetter health = Text("Health", stats.transform, "LevelUpShipHealth"), gain = Text("Gain", stats.transform, "LevelUpShipHealthGain");
            Add<PlayerLevelLocalizer>(levelUp, "playerLevel", Placeholder("LevelUpLevel"));
            // Tween makes the five tweens, each on its own target. The two health texts, the
            // Health stat and the ship entity id are what the popup uses for the ship's health
            // before and after.
            Add<PlayerLevelPopUp>(levelUp, "backgroundImage", background, "fadeToBlackImage", fade, "levelUpUiGameObject", ui,
                "levelUpTextTweener", Tween(title.transform), "levelUpIconTweener", Tween(icon.transform), "levelUpStatsTweener", Tween(stats.transform),
                "levelUpNumberTween", Tween(level.transform), "lightShaftTweener", Tween(Picture("LightShaft", ui.transform).transform),
                "previousHealth", health, "healthChangedAmount", gain, "iconSkeleton", icon, "particleSkeleton", particles,
                "healthStat", StatAsset("Health"), "shipId", Asset<EntityId>("Data/Towers/ship-building"));
        }

        /// <summary>
        /// Adds the tween to the target's own object with the same values as the info popup's XP
        /// tween: scale 1.3, 0.15 s up, 0.15 s back and 0.2 s to hide.
        /// </summary>
        private static TargetedScaleTween Tween(Transform target)
        {
            return Add<TargetedScaleTween>(target.gameObject, "targetScaleUpScale", 1.3f, "timeToReachScaleUpScale", 0.15f, "timeToReachNormalScale", 0.15f,
                "timeToHide", 0.2f, "targetTransform", target);
        }

        /// <summary>The quick stats of a card: two of its stats at its level.</summary>
        private static IEnumerable<TooltipContent> RosterTooltips(Transform bubble)
        {
            // Yields a single content, the quick stats, under the bubble. Both stat texts take
            // Dynamic content.
            Transform quickStats = Make("QuickStatsTooltip", bubble).transform;
            yield return Add<QuickStatsTooltipContent>(quickStats.gameObject, "stat1Icon", Picture("Stat1Icon", quickStats), "stat2Icon", Picture("Stat2Icon", quickStats),
                "stat1Text", Text("Stat1", quickStats, "Dynamic"), "stat2Text", Text("Stat2", quickStats, "Dynamic"));
        }

        /// <summary>An image with no sprite: the art is not shipped.</summary>
        private static Image Picture(string name, Transform parent)
        {
            // Adds the Image to a new named child and returns it.
            return Add<Image>(Make(name, parent));
        }

        /// <summary>
        /// For example, EnergyCost loads the asset at Data/Stats/EnergyCost.
        /// </summary>
        private static Stat StatAsset(string name) { return Asset<Stat>("Data/Stats/" + name); }

        /// <summary>
        /// Reads an instance field by name, public or not, from the owner's runtime type. With a
        /// wrong name, GetField returns null and GetValue throws. A private field declared on a
        /// base class isn't found this way, and a wrong T throws on the cast.
        /// </summary>
        private static T SerializedField<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}

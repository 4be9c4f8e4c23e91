/*
 * Builds the battle menu and what it needs from code, adding each component with its settings
 * given as name and value pairs and wiring button clicks as persistent listeners. HomeStartup
 * makes the matchmaking and notification objects, which outlive scene loads. HomeMenu builds the
 * menu: its battle and training buttons, campaign progress, four crate slots and the supply and
 * planet crates. HomeScene sets up the Metagame scene's planet, campaign data, tutorial progress
 * and crate reveal, and returns the CampaignData that DevScene takes for the developer options.
 * HomePopups, HomeModals and HomeTooltips yield this menu's popups, modal configurations and
 * tooltip contents to their caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AssemblyCSharp;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.CrateReveal;
using Assets.Scripts.Developer;
using Assets.Scripts.Funding;
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Campaign;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Metagame.Crates;
using Assets.Scripts.Metagame.Lootboxes;
using Assets.Scripts.Notifications;
using Assets.Scripts.Notifications.LocalNotifications;
using Assets.Scripts.Notifications.PushNotifications;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Tutorial.TrainingPopup;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.RarityMapping;
using Assets.Scripts.UI.Tooltip;
using Assets.Scripts.Utilities;
using Asset.Scripts.CrateReveal;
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
    /// The battle menu: the join-battle and training buttons, the crate slots, the supply and planet crates, the crate opener and reveal, and the notifications (U7 to U9, U14 to U16).
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// Path prefix for this menu's data assets; for example, Home + "Matchmaking" gives
        /// "Data/Home/Matchmaking".
        /// </summary>
        private const string Home = "Data/Home/";

        /// <summary>
        /// What the battle menu's flows need from the start, kept across scenes: matchmaking (also wanted by a reconnection at start),
        /// and the notifications, which ask for the push permission at the first launch, register for push once logged in and
        /// clear the local notifications at start.
        /// </summary>
        private static void HomeStartup(LocalizationManager localization)
        {
            // Each call makes a new object, so calling HomeStartup twice would leave two
            // matchmaking objects alive across scenes.
            GameObject matchmaking = Make("Matchmaking");
            // Kept across scene loads, so matchmaking stays in place while the battle loading
            // scene loads.
            Object.DontDestroyOnLoad(matchmaking);
            // The cancel button and the information modal id let a matchmaking in progress be
            // cancelled and its messages shown.
            Add<PlayFabMatchmaking>(matchmaking, "matchmakingProcess", Asset<LoadingProcessData>(Home + "Matchmaking"),
                "matchmakingTask", Asset<LoadingTaskId>(Home + "TaskMatchmaking"), "cancelButtonPrefab", CancelButtonPrefab(),
                "battleLoadingScene", Scene(BattleLoadingScene), "informationModalId", Asset<PopupID>("Data/Popups/InformationModal"));

            // The notification components share one kept object, which DevNotifications later
            // extends with the test notification.
            GameObject notifications = Make("Notifications");
            Object.DontDestroyOnLoad(notifications);
            // Handed the collection of clearable local notifications, such as the crate-ready
            // messages.
            Add<AndroidLocalNotificationHandler>(notifications, "notificationCollection", Asset<LocalNotificationCollection>(Home + "Notifications/Clearables"));
            Add<AndroidPushNotificationRegistration>(notifications);
            // The push permission prompt's title, body and buttons are content ids, resolved
            // through the localization manager passed in.
            Add<NotificationController>(notifications, "acceptButtonMessage", Content("PushPromptAccept"), "declineButtonMessage", Content("PushPromptDecline"),
                "promptTitle", Content("PushPromptTitle"), "promptBody", Content("PushPromptBody"), "localizationManager", localization);
            // Adds the test notification to this same object, so it lives as long as the other
            // notification components.
            DevNotifications(notifications);
        }

        private static GameObject HomeMenu()
        {
            // The menu's root, under which every control of this method is placed.
            GameObject menu = MenuPrefab("HomeMenu", "MenuBattle");
            // One option instance is shared by the battle button's JoinBattle and the campaign
            // progress display, so both read the same forced-tutorial setting.
            DeveloperOption forceTutorials = Option("ForceTutorials");
            // The training mode serves twice: as the battle button's trainingMode and as the
            // training button's own mode.
            GameMode training = Asset<GameMode>("Data/GameModes/Training");

            ThemedButton battle = Button("Battle", menu.transform);
            // Joins in multiplayer mode, with the training mode and the forced-tutorial option
            // also given to it.
            JoinBattle join = Add<JoinBattle>(battle.gameObject, "mode", Asset<GameMode>("Data/GameModes/Multiplayer"), "trainingMode", training,
                "showCancelButton", true, "forceTutorials", forceTutorials);
            // A persistent listener is stored with the button, unlike a runtime AddListener.
            UnityEventTools.AddPersistentListener(battle.onClick, join.Join);
            // Adds the automatic-build click and the tutorial lock, which lasts until the
            // BattleTab step unlocks the button.
            DevBattleButton(battle);

            ThemedButton train = Button("Training", menu.transform);
            Add<JoinBattle>(train.gameObject, "mode", training);
            // Given the campaign tutorial collection, from which the training is started.
            StartTraining startTraining = Add<StartTraining>(train.gameObject, "tutorialCollection", Tutorials());
            // A tap only opens the confirmation modal; Train runs only when the modal fires this
            // event on accept.
            var onAccept = new EmptyEvent();
            PersistOn(onAccept, startTraining.Train);
            TrainingConfirmation confirmation = Add<TrainingConfirmation>(train.gameObject, "InformationModalId", Asset<PopupID>("Data/Popups/InformationModal"),
                "onAccept", onAccept);
            // The training button's click goes to the modal, never straight to a battle.
            UnityEventTools.AddPersistentListener(train.onClick, confirmation.ShowModal);

            GameObject progress = Make("CampaignProgress", menu.transform);
            GameObject tutorial = Make("Tutorial", progress.transform);
            LocalizedTextSetter ratio = Text("Ratio", tutorial.transform, "CampaignProgress");
            // While the tutorial runs, the Tutorial child is shown and the training button hidden;
            // the two placeholders fill in the ratio text's tutorials done and total.
            Add<CampaignProgressUI>(progress, "progressBar", Add<Image>(Make("Bar", tutorial.transform)), "ratioTextSetter", ratio,
                "firstNumber", Placeholder("TutorialsDone"), "secondsNumber", Placeholder("TutorialsTotal"), "forceTutorials", forceTutorials,
                "objectToEnableDuringTutorial", tutorial, "objectsToDisableDuringTutorial", new[] { train.gameObject });

            // All four slots are built under this one parent.
            GameObject slots = Make("CrateSlots", menu.transform);
            // Range(0, 4) yields indexes 0 to 3, so the slots are Slot1 to Slot4; ToArray runs the
            // lambda at once, so every slot exists before the manager is added.
            Add<CrateSlotManager>(slots, "slots", Enumerable.Range(0, 4).Select(i => CrateSlot(slots.transform, i)).ToArray());
            SupplyCrate(menu.transform);
            PlanetCrate(menu.transform);
            return menu;
        }

        /// <summary>
        /// Both modals are built only when the caller enumerates this sequence.
        /// </summary>
        private static IEnumerable<GameObject> HomePopups()
        {
            yield return CrateUnlockModal();
            yield return PlanetCratesModal();
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> HomeModals()
        {
            // The training confirmation's title and its two buttons' texts, shown when the
            // training button opens the information modal.
            yield return Modal(InformationModalConfigurer.InformationModalType.TRAINING_CONFIRMATION, "ModalTrainingConfirmation", "ButtonTrain", "ButtonNotNow");
        }

        /// <summary>
        /// The Metagame scene's part of the battle menu: the player's planet, the campaign chosen for the next battle (kept into the
        /// battle, which clears it), the tutorials' progress, and the crate opener with its reveal overlay.
        /// </summary>
        private static CampaignData HomeScene(Transform canvas)
        {
            // Three planets; for i = 1 each entry's name is "Localization/ContentIds/PlanetName1"
            // and its indexLabel "Localization/ContentIds/PlanetIndex1", and so on up to 3.
            Add<PlayerPlanet>(Make("PlayerPlanet"), "planets", Json<List<Planet>>(string.Join(",", Enumerable.Range(1, 3).Select(i =>
                "{\"name\":\"Localization/ContentIds/PlanetName" + i + "\",\"indexLabel\":\"Localization/ContentIds/PlanetIndex" + i + "\"}"))).ToArray());

            // A single collection instance is shared by the campaign data and its progress
            // tracker.
            TutorialCollection tutorials = Tutorials();
            GameObject campaign = Make("Campaign");
            // Kept across scenes, so the chosen campaign level is still there when the battle
            // scene loads.
            Object.DontDestroyOnLoad(campaign);
            // Uses the field name "tutoralCollection" exactly as the component declares it.
            CampaignData data = Add<CampaignData>(campaign, "tutoralCollection", tutorials);
            // With a collection of 4 tutorials the value is 3; the developer tutorial's completion
            // level uses the same Length - 1.
            Add<CampaignTutorialProgress>(Make("CampaignTutorialProgress"), "data", data, "numberOfTutorialsNeededBeforeNotSkipping", tutorials.Tutorials.Length - 1,
                "tutorialCollection", tutorials, "forceTutorials", Option("ForceTutorials"));

            // Finds the canvas's TopBar; without one, the .gameObject lookup throws a
            // NullReferenceException.
            CrateReveal(canvas);
            // Returned so that DevScene can give it to the developer menu's campaign selection.
            return data;
        }

        private static IEnumerable<TooltipContent> HomeTooltips(Transform bubble)
        {
            // The same contents layout that the crate unlock modal embeds, placed here in the
            // tooltip bubble.
            yield return CrateContents("CrateContentsTooltip", bubble);
        }

        /// <summary>
        /// The campaign tutorial collection, read here and by the developer options and the
        /// metagame tutorial.
        /// </summary>
        private static TutorialCollection Tutorials() { return Asset<TutorialCollection>("Data/Tutorial/Campaign/Tutorials"); }

        /// <summary>
        /// One item list feeds the crate slots, the reveal's Spine controllers and the planet
        /// crates modal.
        /// </summary>
        private static PlayfabItemList Crates() { return Asset<PlayfabItemList>(Home + "Crates/Crates"); }

        /// <summary>
        /// The crate reveal overlay over the metagame canvas, on the crate opener: the crate and its backing (Spine), the card counter,
        /// the cards (the first one and its copies), and the summary and green effect that the revealer holds; the top bar hides
        /// while it shows.
        /// </summary>
        private static void CrateReveal(Transform canvas)
        {
            // The revealer, summary and opener all go on this one object, while its Display child
            // holds the visuals.
            GameObject reveal = Make("CrateReveal", canvas);
            GameObject root = Make("Display", reveal.transform);
            // Starts hidden; the revealer is handed it as crateDisplayRoot.
            root.SetActive(false);
            Transform background = Add<Image>(Make("Background", root.transform)).transform;
            GameObject objects = Make("RevealObjects", root.transform);
            // The counter's card, shadow, text and icon are tweened together by its tweener.
            GameObject counter = Make("CardCounter", objects.transform);
            LocalizedTextSetter count = Text("Count", counter.transform, "Dynamic");
            CardCountObjectTweener counterTweener = Add<CardCountObjectTweener>(counter, "cardTransform", Add<Image>(Make("Card", counter.transform)).transform,
                "cardShadowTransform", Add<Image>(Make("Shadow", counter.transform)).transform, "cardTextTransform", count.transform,
                "cardIconImage", Add<Image>(Make("Icon", counter.transform)));

            // locationArray holds six card positions, three across at y 200 (x -300, 0, 300) and
            // three more at y -200; the top bar is listed in hideables so the overlay can hide it.
            Add<CrateRevealer>(reveal, "spineColourAnimator", Add<Animator>(Make("SpineColour", objects.transform)), "cardCountLocalizer", count,
                "dynamicValueId", Placeholder("Dynamic"), "cardCountTweenController", counterTweener, "background", background,
                "objectToReverse", (RectTransform)Add<Image>(Make("Reversed", root.transform)).transform,
                "crateSpineController", CrateSpine("Crate", objects.transform, null),
                "crateBackingController", CrateSpine("Backing", objects.transform, Asset<SkeletonDataAsset>(Home + "Crates/CrateBackingSkeleton")),
                "cardObject", CrateCard(objects.transform),
                "locationArray", new[] { new Vector2(-300, 200), new Vector2(0, 200), new Vector2(300, 200), new Vector2(-300, -200), new Vector2(0, -200), new Vector2(300, -200) },
                "hideables", new[] { canvas.Find("TopBar").gameObject }, "crateDisplayRoot", root, "crateRevealObjects", objects);

            // The green effect is a Spine graphic in the reveal objects, so it is shown and hidden
            // along with them.
            Add<CrateRevealGreenEffect>(reveal, "animationGraphic", Add<SkeletonGraphic>(Make("GreenEffect", objects.transform)));
            Add<SummaryTweener>(reveal);
            // The summary card template, given to CrateSummary as its cardPrefab.
            GameObject summaryCard = Prefab("SummaryCard");
            Add<Animator>(summaryCard);
            Add<SummaryCard>(summaryCard);
            GameObject summary = Make("Summary", root.transform);
            // Starts hidden, apart from the reveal objects, under the display root.
            summary.SetActive(false);
            Add<CrateSummary>(reveal, "cardPrefab", summaryCard, "container", Make("Cards", summary.transform), "summaryRoot", summary);
            // Added last, after the components it works alongside are already on this object.
            Add<CrateOpener>(reveal);
        }

        /// <summary>
        /// Both Spine controllers, the crate and its backing, are built here, each with the shared
        /// crate item list.
        /// </summary>
        private static CrateRevealSpineController CrateSpine(string name, Transform parent, SkeletonDataAsset skeleton)
        {
            GameObject go = Make(name, parent);
            SkeletonGraphic graphic = Add<SkeletonGraphic>(go);
            // The crate is made with a null skeleton, while the backing gets its fixed skeleton
            // asset.
            graphic.skeletonDataAsset = skeleton;
            return Add<CrateRevealSpineController>(go, "crateAnimation", graphic, "playfabItemList", Crates());
        }

        /// <summary>A card of the reveal: its back, then its front with the currency or card, its count and its copies towards the next upgrade.</summary>
        private static GameObject CrateCard(Transform parent)
        {
            GameObject card = Make("Card", parent);
            card.AddComponent<RectTransform>();
            GameObject visual = Make("Visual", card.transform);
            // The back and the front share the Visual container that the tween receives as
            // cardVisualContainer.
            GameObject backing = Add<Image>(Make("Backing", visual.transform)).gameObject;
            GameObject front = Make("Front", visual.transform);
            Image frame = Add<Image>(Make("Frame", front.transform));
            Image icon = Add<Image>(Make("Icon", front.transform));
            // These three texts take no content id here, unlike the copies text below.
            LocalizedTextSetter amount = Text("Amount", front.transform), title = Text("Title", front.transform), description = Text("Description", front.transform);
            GameObject progress = Make("Progress", front.transform);
            Image fill = Add<Image>(Make("Fill", progress.transform)), arrow = Add<Image>(Make("Arrow", progress.transform));
            // Shows owned against needed copies through the OwnedCards and NeededCards
            // placeholders.
            LocalizedTextSetter copies = Text("Copies", progress.transform, "CrateCardProgress");

            // The tween is handed the front's parts one by one, including the new-card and
            // upgrade-ready messages created inline.
            CrateCardTween tween = Add<CrateCardTween>(card, "cardBacking", backing, "cardFront", front, "progressBarTransform", progress.transform,
                "cardTitleTransform", title.transform, "cardDescriptionTransform", description.transform, "cardRewardAmountTransform", amount.transform,
                "unlockMessageTransform", Make("NewCard", front.transform).transform, "upgradeMessageTransform", Make("UpgradeReady", front.transform).transform,
                "cardVisualContainer", visual.transform);
            // The progress object's own Image is the mask over the fill and arrow; the lerper is
            // also given the card tween.
            UpgradeBarLerper lerper = Add<UpgradeBarLerper>(card, "progressMask", Add<Image>(progress), "progressBar", fill, "progressArrow", arrow,
                "ownedCards", Placeholder("OwnedCards"), "neededCards", Placeholder("NeededCards"), "numCardsTextLocalizer", copies, "cardTweener", tween);
            // The four rarity ids run Common, Rare, Epic, Legendary, the same order as the
            // contents tooltip's rarity texts; the fill, arrow and lerper are the same ones the
            // lerper above uses.
            Add<CrateCard>(card, "cardFrame", frame, "frameMapping", Asset<RarityFrameMapping>(Home + "RarityFrameMapping"),
                "ownedCards", Placeholder("OwnedCards"), "neededCards", Placeholder("NeededCards"),
                "goldTitleId", Content("CrateCardGoldTitle"), "gemTitleId", Content("CrateCardGemsTitle"),
                "goldDescriptionId", Content("CrateCardGoldDescription"), "gemDescriptionId", Content("CrateCardGemsDescription"),
                "numberWithPlus", Content("NumberWithPlus"), "numberWithX", Content("NumberWithX"),
                "rarityIds", new[] { Content("CrateRarityCommon"), Content("CrateRarityRare"), Content("CrateRarityEpic"), Content("CrateRarityLegendary") },
                "cardTextLocalizer", amount, "titleText", title, "titleDescription", description, "numCardsTextLocalizer", copies,
                "titleDescriptionText", description.GetComponent<TextMeshProUGUI>(), "currencyIconMapping", Asset<CurrencyIconMapping>(Home + "CurrencyIconMapping"),
                "upgradeCardCost", Asset<Stat>("Data/Stats/UpgradeCardCost"), "cardIcon", icon, "barFill", fill, "arrow", arrow, "barLerper", lerper);
            return card;
        }

        /// <summary>
        /// A crate slot of the battle menu: empty (or locked below its level), or holding a crate that is idle (start), unlocking
        /// (a countdown, open now for gems) or done (open).
        /// </summary>
        private static CrateSlot CrateSlot(Transform parent, int index)
        {
            // Index 0 gives "Slot1"; the same index + 1 picks the slot's notification asset.
            GameObject slot = Make("Slot" + (index + 1), parent);
            GameObject empty = Make("Empty", slot.transform);
            // Shown while the slot is empty, with the default or locked content.
            LocalizedTextSetter slotText = Text("Text", empty.transform);
            GameObject filled = Make("Filled", slot.transform);
            Image backing = Add<Image>(filled);
            Image crate = Add<Image>(Make("Crate", filled.transform));
            LocalizedTextSetter lockedIn = Text("LockedIn", filled.transform);
            GameObject centered = Make("CenteredName", filled.transform);
            LocalizedTextSetter centeredName = Text("Text", centered.transform);
            GameObject timerRoot = Make("Timer", filled.transform);
            // The countdown shown while the crate unlocks.
            LocalizedTextSetter timer = Text("Time", timerRoot.transform, "TimeHoursMinutesSeconds");
            GameObject timerName = Make("CrateName", timerRoot.transform);
            LocalizedTextSetter crateName = Text("Text", timerName.transform);
            GameObject openNow = Make("OpenNow", timerRoot.transform);

            // The Idle, Unlocking and Done roots each hold the single button of their state.
            GameObject idle = Make("Idle", filled.transform);
            ThemedButton start = Button("Start", idle.transform);
            GameObject unlocking = Make("Unlocking", filled.transform);
            ThemedButton gems = Button("Gems", unlocking.transform);
            LocalizedTextSetter gemCost = Text("Cost", gems.transform, "CrateSlotGemCost");
            GameObject done = Make("Done", filled.transform);
            ThemedButton open = Button("Open", done.transform);

            // Added beside the slot component on the same object.
            Add<FundsChecker>(slot);
            // Two lock-time texts, CrateUnlockHours normally and CrateUnlockSeconds during the
            // tutorial; for index 1 the notification id is
            // "Data/Home/Notifications/CrateSlot2Ready".
            CrateSlot crateSlot = Add<CrateSlot>(slot, "slotIndex", index, "itemList", Crates(),
                "defaultCrateSlotContent", Content("CrateSlotEmpty"), "lockedCrateSlotContent", Content("CrateSlotLocked"),
                "lockedTimeNormal", Content("CrateUnlockHours"), "lockedTimeTutorial", Content("CrateUnlockSeconds"),
                "premiumCostId", Placeholder("PremiumCost"), "playerLevelId", Placeholder("RequiredLevel"),
                "crateSlotText", slotText, "timerText", timer, "gemCostText", gemCost, "crateNameText", crateName, "centeredCrateNameText", centeredName,
                "lockedInText", lockedIn, "lockedInTextGameObject", lockedIn.gameObject, "emptyRoot", empty, "filledRoot", filled, "timerRoot", timerRoot,
                "doneStateRoot", done, "unlockingStateRoot", unlocking, "idleStateRoot", idle, "openNowText", openNow, "timerCrateName", timerName,
                "centeredCrateName", centered, "highlightBar", Make("HighlightBar", filled.transform), "highlightShadow", Make("HighlightShadow", filled.transform),
                "crateUnlockPopupId", Asset<PopupID>("Data/Popups/CrateUnlockModal"), "crateImage", crate, "backingImage", backing,
                "localNotificationMessage", Content("CrateReadyNotification"),
                "crateNotificationId", Asset<LocalNotificationId>(Home + "Notifications/CrateSlot" + (index + 1) + "Ready"), "cratePlaceHolder", Placeholder("CrateName"));
            // Each state's button calls its own handler on the slot: start, pay gems, or open.
            UnityEventTools.AddPersistentListener(start.onClick, crateSlot.OnStartButtonPressed);
            UnityEventTools.AddPersistentListener(gems.onClick, crateSlot.OnGemButtonPressed);
            UnityEventTools.AddPersistentListener(open.onClick, crateSlot.OnOpenButtonPressed);
            // Returned to the Range lambda, which gathers the four slots for the manager.
            return crateSlot;
        }

        /// <summary>The free supply crate: a countdown, then a claim button; a tap before its time says it is not ready.</summary>
        private static void SupplyCrate(Transform parent)
        {
            GameObject supply = Make("SupplyCrate", parent);
            ThemedButton button = Button("Button", supply.transform);
            GameObject timerRoot = Make("Timer", supply.transform);
            LocalizedTextSetter timer = Text("Time", timerRoot.transform, "TimeHoursMinutesSeconds");
            // The claim root appears when the countdown ends; crateNotReadyText is for a tap
            // before that.
            SupplyCrate crate = Add<SupplyCrate>(supply, "themedButton", button, "timerText", timer, "timerRoot", timerRoot,
                "claimButtonRoot", Make("Claim", supply.transform), "localNotificationMessage", Content("SupplyCrateNotification"),
                "crateNotReadyText", Content("SupplyCrateNotReady"), "supplyCrateNotificationId", Asset<LocalNotificationId>(Home + "Notifications/SupplyCrateReady"),
                "backing", Add<Image>(supply), "crateImage", Add<Image>(Make("Crate", supply.transform)),
                "highlightBar", Make("HighlightBar", supply.transform), "highlightShadow", Make("HighlightShadow", supply.transform));
            // Every tap goes through AttemptClick, which handles the crate not being ready yet.
            UnityEventTools.AddPersistentListener(button.onClick, crate.AttemptClick);
        }

        /// <summary>The planet crate: the planet's wins towards it, then a claim button.</summary>
        private static void PlanetCrate(Transform parent)
        {
            GameObject planet = Make("PlanetCrate", parent);
            GameObject claim = Make("Claim", planet.transform);
            ThemedButton button = Button("Button", claim.transform);
            GameObject wins = Make("Wins", planet.transform);
            LocalizedTextSetter count = Text("Count", wins.transform, "PlanetCrateWins");
            // The bar and the count follow the planet's current wins against its required wins,
            // through the two placeholders.
            PlanetCrate crate = Add<PlanetCrate>(planet, "themedButton", button, "progressBarImage", Add<Image>(Make("Bar", wins.transform)),
                "winCounterText", count, "planetCurrentWinsId", Placeholder("PlanetCurrentWins"),
                "planetRequiredWinsId", Placeholder("PlanetRequiredWins"), "claimButtonRoot", claim, "winCounterRoot", wins,
                "backing", Add<Image>(planet), "crateImage", Add<Image>(Make("Crate", planet.transform)),
                "highlightBar", Make("HighlightBar", planet.transform), "highlightShadow", Make("HighlightShadow", planet.transform));
            // The button sits under the claim root, so it shows only with that root.
            UnityEventTools.AddPersistentListener(button.onClick, crate.OnClaimButtonClicked);
        }

        /// <summary>The crate slot's modal: the crate, its contents, and the button that starts, speeds up or opens it.</summary>
        private static GameObject CrateUnlockModal()
        {
            // Built on the popup's middle layer.
            GameObject modal = Popup("CrateUnlockModal", "CrateUnlockModal", PopupLayer.Middle);
            LocalizedTextSetter title = Text("Title", modal.transform);
            GameObject simple = Make("ContentsSimple", modal.transform);
            // The simple contents, gold and total cards, sit beside the complex contents built by
            // CrateContents.
            LocalizedTextSetter coins = Text("Gold", simple.transform, "CrateContentsGold"), cards = Text("Cards", simple.transform, "CrateContentsCards");
            GameObject progress = Make("Progress", modal.transform);
            LocalizedTextSetter timer = Text("Time", progress.transform, "TimeHoursMinutesSeconds");
            // The complex contents are handed over both as tooltip content and as the object that
            // switches with the simple contents.
            CrateContentsTooltipContent complex = CrateContents("ContentsComplex", modal.transform);
            ThemedButton confirm = Button("Confirm", modal.transform);
            // Holds the confirm button's extra line, its text created further down.
            GameObject extra = Make("Extra", confirm.transform);
            // Arguments run left to right, so the confirm button's own text is looked up before
            // the extra line's text exists and cannot be returned by that lookup.
            Add<CrateUnlockModal>(modal, "tooltipContent", complex, "crateImage", Add<Image>(Make("Crate", modal.transform)),
                "confirmButton", confirm, "buttonExtraText", extra, "contentsComplex", complex.gameObject,
                "contentsSimple", simple, "anotherUnlockText", Make("AnotherUnlock", modal.transform), "progressBar", progress,
                "coinAmount", coins, "totalCardCount", cards, "buttonText", confirm.GetComponentInChildren<LocalizedTextSetter>(true),
                "extraButtonLocalizer", Text("Text", extra.transform), "crateTitle", title, "timerText", timer,
                "minGoldValueId", Placeholder("MinGold"), "maxGoldValueId", Placeholder("MaxGold"), "spriteId", Placeholder("InlineSprite"),
                "rarityId", Placeholder("Rarity"), "premiumCost", Placeholder("PremiumCost"),
                "openNowContentId", Content("CrateUnlockOpenNow"), "startUnlockContentId", Content("CrateUnlockStart"), "hoursContentId", Content("CrateUnlockHours"),
                "secondsContentId", Content("CrateUnlockSeconds"), "unlockEarlyId", Content("CrateUnlockEarly"));
            return modal;
        }

        /// <summary>A planet's crates, one display each with its contents tooltip, and the gold a victory there gives.</summary>
        private static GameObject PlanetCratesModal()
        {
            // Built on the popup's middle layer, like the crate unlock modal.
            GameObject modal = Popup("PlanetCratesModal", "PlanetCratesModal", PopupLayer.Middle);
            GameObject list = Make("Crates", modal.transform);
            GameObject display = Make("CrateDisplay", list.transform);
            // An inactive template; the instantiator is given it as its prefab and fills the same
            // list with copies.
            display.SetActive(false);
            ThemedButton crate = Button("Crate", display.transform);
            LocalizedTextSetter cards = Text("Cards", display.transform);
            // Each display opens its crate's contents tooltip from the shared template asset.
            CrateDisplay crateDisplay = Add<CrateDisplay>(display, "crateImage", crate.GetComponent<Image>(), "cardCount", cards, "cardCountId", Content("CrateContentsCards"),
                "spriteId", Placeholder("InlineSprite"), "tooltipTemplate", Asset<CrateContentsTooltipTemplate>(Home + "CrateContentsTooltip"));
            // Tapping the crate's button shows the tooltip.
            UnityEventTools.AddPersistentListener(crate.onClick, crateDisplay.ShowTooltip);
            LocalizedTextSetter gold = Text("Gold", modal.transform, "CrateContentsGold");
            // The modal sets the planet's number and name texts, the gold range, and the crate
            // displays from the item list.
            Add<PlanetCratesModal>(modal, "planetNumber", Text("Number", modal.transform), "planetName", Text("Name", modal.transform), "coinAmount", gold,
                "crateInstantiator", Add<PrefabInstantiator>(list, "container", list.transform, "prefab", display),
                "minGoldValueId", Placeholder("MinGold"), "maxGoldValueId", Placeholder("MaxGold"), "playfabItems", Crates());
            return modal;
        }

        /// <summary>A crate's contents: the gold range, the least number of cards, and the least of each rarity.</summary>
        private static CrateContentsTooltipContent CrateContents(string name, Transform parent)
        {
            // Used both for the tooltip bubble and inside the crate unlock modal.
            GameObject contents = Make(name, parent);
            LocalizedTextSetter coins = Text("Gold", contents.transform, "CrateContentsGold"), cards = Text("Cards", contents.transform, "CrateContentsCards");
            // All four rarity texts share one content id; the Rarity placeholder tells them apart,
            // in the order Common, Rare, Epic, Legendary.
            var rarities = new[] { "Common", "Rare", "Epic", "Legendary" }.Select(r => Text(r, contents.transform, "CrateContentsRarity")).ToArray();
            // The gold range fills the MinGold and MaxGold placeholders, and rarity icons come
            // from the rarity frame mapping through the InlineSprite placeholder.
            return Add<CrateContentsTooltipContent>(contents, "rarityMap", Asset<RarityFrameMapping>(Home + "RarityFrameMapping"), "coinAmount", coins,
                "totalCardCount", cards, "verboseCardCounts", rarities, "minGoldValueId", Placeholder("MinGold"), "maxGoldValueId", Placeholder("MaxGold"),
                "spriteId", Placeholder("InlineSprite"), "rarityId", Placeholder("Rarity"));
        }
    }
}

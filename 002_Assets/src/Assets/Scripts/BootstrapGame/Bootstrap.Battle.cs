using System.Collections.Generic;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Effects;
using Assets.Scripts.Battles.Chat;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Battles.PlayerInfo;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Battles.PlayerRating;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.Players.Placement.EntityGhostVisuals;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Players.PlayerInput.MenuItems;
using Assets.Scripts.Battles.Towers.Builders;
using Assets.Scripts.Battles.Towers.Display;
using Assets.Scripts.Developer;
using Assets.Scripts.Developer.Cheats;
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.PlayfabStats;
using Assets.Scripts.Metagame.Selection;
using Assets.Scripts.UI.Hotbar;
using Assets.Scripts.UI.RarityMapping;
using Spine.Unity;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Grids;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.Battles.MessagePopUp;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Maps;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Pooling;
using Assets.Scripts.SceneElements;
using Assets.Scripts.Settings;
using Assets.Scripts.SpriteAtlasses;
using Assets.Scripts.UI;
using Assets.Scripts.UI.ProgressIndicator;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Telemetry;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The battle: the Battle scene, the same in both programs, and the network prefabs its player spawner spawns. The scene's
    /// network objects (the match's life cycle, entrance, ship placement, round timer, stars, winner, map, grid and builders) are
    /// spawned by the server and found by the client in its own copy; the server root holds what only the server runs, the client
    /// root the camera and the battle's HUD. The entities come from the asset bundles (their JSON prefabs), the map from
    /// Resources/Maps, the battle's settings from Resources/Data/Battle.
    /// </summary>
    public static partial class Bootstrap
    {
        private const string BattleData = "Data/Battle/";

        /// <summary>The project's layers, in the order of its tag manager.</summary>
        private static readonly string[] BattleLayers = { "World", "Territory", "AreaOfInfluence", "PlacementBlocker", "QueuedBuilding", "Building", "Entity" };

        private static GameObject playerPrefab;
        private static GameObject userPrefab;
        private static GameObject aiPrefab;

        /// <summary>
        /// The network prefabs that the player spawner spawns for each player: the player (team, identity, stats, gold, hand,
        /// the cards it drops and the ship it places, names and rating), seen by its own team, and the user who plays it from a
        /// client (the input that places cards from the hotbar, the entities it loads, the emotes, the ping reported from the
        /// server's side), seen by its owner.
        /// </summary>
        private static void BattlePrefabs()
        {
            if (playerPrefab != null)
            {
                return;
            }
            playerPrefab = Prefab("Player");
            Add<NetworkIdentity>(playerPrefab, "assetId", "Player");
            Team team = Add<Team>(playerPrefab);
            Add<TeamProxy>(playerPrefab, "origin", team);
            Add<PlayerID>(playerPrefab);
            Add<ClientPlayerIdSetter>(playerPrefab);
            Add<TeamProximityChecker>(playerPrefab);
            Add<ColourSync>(playerPrefab);
            Add<DisplayNames>(playerPrefab, "playerNameWhenEmpty", Content("BattlePlayerWithoutName"));
            Add<StatLoader>(playerPrefab, "synchronizedStats", new[] { Stat("MaxGold") });
            Add<PlayerStatLoader>(playerPrefab);
            Add<StaticEntityStatLoader>(playerPrefab, "synchronizedStats", new[] { Stat("EnergyCost"), Stat("AoiRadius") });
            Add<SyncCurrency>(playerPrefab);
            Add<PlayerCurrency>(playerPrefab, "costStat", Stat("EnergyCost"), "maxGoldStat", Stat("MaxGold"), "startingGoldStat", Stat("StartingGold"));
            Add<EntitySpawner>(playerPrefab);
            // The cards this player drops, kept in its card history at the match's end; the ship, dropped in every match, is left out.
            Add<CardPopularityTracker>(playerPrefab, "blacklist", new[] { Asset<EntityId>("Data/Towers/ship-building") });
            Add<EntityHandManager>(playerPrefab, "numCardsInRotation", 4);
            Add<EntityDropper>(playerPrefab, "placeOnWrenchId", Content("BattlePlaceOnWrench"), "notEnoughMoneyId", Content("BattleNotEnoughMoney"),
                "lanternTag", Asset<Tag>(BattleData + "Tags/Lantern"));
            Add<PlacementLocationRestrictor>(playerPrefab, "aoeLayer", (LayerMask)LayerMask.GetMask("AreaOfInfluence"),
                "territoryLayer", (LayerMask)LayerMask.GetMask("Territory"));
            Add<PlacementRestrictorVisualizer>(playerPrefab);
            Add<StandardEntityHand>(playerPrefab, "CastleId", Asset<EntityId>("Data/Towers/ship-building"));
            Add<AutoPlaceShip>(playerPrefab, "dynamicValue", Placeholder("Dynamic"), "placeShipContent", Content("BattlePlaceShipCountdown"), "timeToPlace", 10f,
                "autoPlace", Option("AutoPlace"), "castleMessageSceneElement", Element("CastleMessage"));
            Add<PlayerShip>(playerPrefab);
            Add<RatedPlayer>(playerPrefab);
            Add<PlayerRater>(playerPrefab, "kFactor", 32, "ratingStat", Asset<PlayFabPlayerStatistic>("Data/Social/Skill Rating"));
            GameObject gold = Make("GoldDisplay", playerPrefab.transform);
            Add<GoldDisplay>(gold, "dynamicValue", Placeholder("Dynamic"), "goldDisplayPopUp", WorldText("GoldPopUp"));
            // The server's BI on the player: its deck at the start, the towers it places, its gold and its game's end.
            Add<EntitySelectionAnalytics>(playerPrefab);
            Add<EntityDropperAnalytics>(playerPrefab);
            Add<PlayerCurrencyAnalytics>(playerPrefab);
            Add<PlayerGameEndAnalytics>(playerPrefab);
            // Last: what waits for the local player finds the player's other parts awake.
            Add<LocalPlayer>(playerPrefab);

            userPrefab = Prefab("User");
            Add<NetworkIdentity>(userPrefab, "assetId", "User");
            Add<Team>(userPrefab);
            Add<PlayerReference>(userPrefab);
            Add<ReportClientPing>(userPrefab, "reporter", Json<StatsdReportFloatInterval>("{\"reportingInterval\":1,\"statsdSuffix\":\"ping\"}"),
                "pingTimeout", 10f, "pingFrequency", 1f);
            Add<TeamProximityChecker>(userPrefab, "forceHidden", true);
            Add<LocalUser>(userPrefab);
            Add<UserInputState>(userPrefab);
            Add<UserHotbarInput>(userPrefab);
            Add<HotbarDragPlacement>(userPrefab);
            Add<AssetBundleSync>(userPrefab);
            Add<EntityHandContainer>(userPrefab);
            Add<SalvageMenuItem>(userPrefab, "refundText", Text("Refund", userPrefab.transform, "Dynamic"));
            // A development build's cheats the battle's timer and stars answer to: a star for the player's team, the time run out.
            Add<UserCheatSender>(userPrefab);
            Add<AwardStarCheat>(userPrefab, "Category", CheatCategory.General, "FriendlyName", "Award star", "key", KeyCode.F10);
            Add<DepleteTimeCheat>(userPrefab, "Category", CheatCategory.Time, "FriendlyName", "Deplete time", "key", KeyCode.F11);
            BattleCheats(userPrefab);
            Add<UserChatManager>(userPrefab, "chatCooldown", 3f, "teamOneChatReference", Element("TeamOneChat"), "teamTwoChatReference", Element("TeamTwoChat"));

            aiPrefab = Prefab("Ai");
            Add<Team>(aiPrefab);
            Add<PlayerReference>(aiPrefab);
            Add<ScriptedAi>(aiPrefab);
        }

        /// <summary>A text in the world, its content set by code (an "+N" or "-N" pop-up).</summary>
        private static GameObject WorldText(string name)
        {
            GameObject popUp = Prefab(name);
            GameObject text = Make("Text", popUp.transform);
            Add<TextMeshPro>(text);
            Add<LocalizedTextSetter>(text, "contentId", Content("Dynamic"));
            return popUp;
        }

        /// <summary>
        /// The battle scene, the same in both programs: its network objects, and its server and client roots (each active
        /// in its own program).
        /// </summary>
        private static void BuildBattle()
        {
            foreach (string layer in BattleLayers)
            {
                LayerMask.NameToLayer(layer);
            }

            GameObject match = Make("Match");
            GameModeSync modes = Add<GameModeSync>(match, "gameModes", new[] { Asset<GameMode>("Data/GameModes/Multiplayer"), Asset<GameMode>("Data/GameModes/Training"),
                Asset<GameMode>("Data/GameModes/Campaign") }, "tutorialMode", Asset<GameMode>("Data/GameModes/Training"));
            Add<GameModeSyncServer>(match);
            Add<MatchStarter>(match);
            BattlePrefabs();
            Add<PlayerSpawner>(Make("PlayerSpawner"), "campaignMode", Asset<GameMode>("Data/GameModes/Campaign"),
                "playerPrefab", playerPrefab, "userPrefab", userPrefab, "aiPrefab", aiPrefab);

            GameObject startup = Make("ClientServerStartup");
            GameObject serverRoot = Make("ServerRoot", startup.transform);
            GameObject clientRoot = Make("ClientRoot", startup.transform);
            Add<ClientServerStartup>(startup, "serverRoot", serverRoot, "clientRoot", clientRoot);

            BattleGame();
            BattleMap();
            BattleCamera(clientRoot.transform);
            BattleGhost(clientRoot.transform);
            BattleHud(clientRoot.transform);
            BattleDev(clientRoot.transform);
            BattleFight(clientRoot.transform);
            BattleCampaign(serverRoot.transform, clientRoot.transform);
            Add<BattleStatusTracker>(Make("BattleStatus", clientRoot.transform));

            // The client plays the mode its matchmaking asked for (the server sets its own from its command line).
            ServerConnectionData server = PlayFabMatchmaking.GetPreviousServer();
            if (!Application.isBatchMode && server != null)
            {
                modes.Set(server.GameMode);
            }
            Activate();
        }

        /// <summary>
        /// A campaign level, in the campaign mode: the client sends the level it chose (CampaignSyncClient, UNet message 51), which
        /// the server takes once its players are validated (CampaignSyncServer, beside the level it keeps for the match and the
        /// players' authentication of the server scene); the mode's prefab then sets the level's map (CampaignLoader).
        /// </summary>
        private static void BattleCampaign(Transform serverRoot, Transform clientRoot)
        {
            GameMode campaignMode = Asset<GameMode>("Data/GameModes/Campaign");
            TutorialCollection levels = Asset<TutorialCollection>("Data/Tutorial/Campaign/Tutorials");
            GameObject level = Make("CampaignData", serverRoot);
            Add<CampaignData>(level, "tutoralCollection", levels);
            Add<CampaignSyncServer>(level, "campaignGameMode", campaignMode, "authentication", Object.FindObjectOfType<PlayFabPlayerAuthentication>());
            Add<CampaignSyncClient>(Make("CampaignSync", clientRoot), "campaignGameMode", campaignMode, "campaignList", levels);
        }

        /// <summary>
        /// The match's network objects: the life cycle with the entrance, the ship placement, the round timer with the game's stats,
        /// the stars and the winner; the fixed step, timers and pools the battle runs on.
        /// </summary>
        private static void BattleGame()
        {
            GameObject game = Make("Game");
            Add<GameLifeCycle>(game, "skipIntro", Option("SkipIntro"));
            Add<MatchEntrance>(game, "bottomBar", Element("BottomBar"));
            Add<EntranceCameraControl>(game);
            Add<ShipPlacementChecker>(game, "skipCountdown", Option("SkipCountdown"));
            Add<WinConditionLogic>(game);
            Add<StarManager>(game, "starCanvasRef", Element("StarCanvas"), "animatedStar", AnimatedStar());

            GameObject timer = Make("RoundTimer");
            Add<StatLoader>(timer, "synchronizedStats", new[] { Stat("GameLength"), Stat("OvertimeLength") });
            Add<GameStatLoader>(timer);
            Add<RoundTimer>(timer, "gameLengthStat", Stat("GameLength"), "overTimeLengthStat", Stat("OvertimeLength"),
                "timeWarningContent", Content("BattleTimeWarning"), "overtimeHeaderContent", Content("BattleOvertimeHeader"),
                "overtimeContent", Content("BattleOvertime"), "timeLeftPlaceholder", Placeholder("BattleTimeLeft"));

            GameObject builders = Make("Builders");
            Add<StatLoader>(builders, "synchronizedStats", new[] { Stat("BuilderSpeed") });
            Add<GameStatLoader>(builders);
            Add<EntityBuilders>(builders, "instantPlaceTag", Asset<Tag>(BattleData + "Tags/InstantPlace"), "numBuilders", 1,
                "builderPrefab", Resources.Load<GameObject>("Prefabs/Battle/BuilderRobot"));

            GameObject steps = Make("Steps");
            Add<FramerateManager>(steps);
            Add<SetFramerate>(steps, "framerate", 60, "any", true);
            Add<TimerUtility>(steps);
            Add<PoolManager>(steps);
        }

        /// <summary>
        /// The map's network objects: the map chosen (by the mode's prefabs: at random among the collection's maps, as a debug build's
        /// players ask, or the campaign level's) and spawned from Resources/Maps on every side, the terrain's changes, and the grid of
        /// nodes where cards are placed.
        /// </summary>
        private static void BattleMap()
        {
            MapCollection maps = Asset<MapCollection>("Data/Developer/Maps");
            GameObject map = Make("Map");
            Add<MapSelector>(map, "maps", maps);
            Add<TerrainManager>(map);
            Add<EntityManager>(map);
            Add<GlobalEntitySpawner>(map);
            Add<GameGrid>(map, "worldMask", (LayerMask)LayerMask.GetMask("World"), "placementBlockerMask", (LayerMask)LayerMask.GetMask("PlacementBlocker"),
                "lanternEdgeBuffer", 0.5f, "lanternNodeBuffer", 1f, "degreesBetweenLanternSpots", 15);
        }

        /// <summary>
        /// The client's camera: its rig raised to the map's height and moved by the ending, the camera in it followed and shaken
        /// (CameraLerp, ScreenShake) and zoomed (CameraZoom, EntranceZoom), all pivoted with the handedness setting once the local
        /// team is known (CameraFlipSetting).
        /// </summary>
        private static void BattleCamera(Transform clientRoot)
        {
            GameObject pivot = Make("CameraPivot", clientRoot);
            Add<PivotWithCameraFlip>(pivot);
            GameObject rig = Make("CameraRig", pivot.transform);
            GameObject view = Make("BattleCamera", rig.transform);
            view.tag = "MainCamera";
            view.transform.localPosition = new Vector3(0, 0, -10);
            Camera camera = Add<Camera>(view);
            camera.orthographic = true;
            Add<CameraLerp>(view, "lerpSpeed", 5f);
            Add<ScreenShake>(view, "shakeDamp", 10f);
            Add<CameraZoom>(view);
            Add<Animator>(rig);
            Add<EntranceZoom>(rig);
            Add<CameraManager>(rig, "cam", camera);
            Add<CameraFlipSetting>(rig, "handednessSetting", Asset<Setting>("Data/Settings/Handedness"),
                "leftHand", Asset<SettingChoice>("Data/Settings/Choices/LeftHand"), "rightHand", Asset<SettingChoice>("Data/Settings/Choices/RightHand"));
        }

        /// <summary>
        /// What the client shows while a card is dragged: the ghost of the entity (its name and level, the tower snapped to the
        /// nearest node with its area of influence, or the spell's radius), the build dots on the nodes where it may go, and the
        /// warnings where a card can't be placed.
        /// </summary>
        private static void BattleGhost(Transform clientRoot)
        {
            GameObject pools = Make("Pools", clientRoot);
            GameObject dot = Prefab("BuildDot");
            Add<SpriteRenderer>(dot);
            Add<BuildDotVisual>(dot, "startCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), "pulseCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)),
                "iconScale", 1f, "startSpeed", 4f, "pulseSpeed", 1f);
            Add<ObjectPoolQueue>(Make("BuildDots", pools.transform), "poolId", Asset<PoolId>(BattleData + "Pools/BuildDots"), "prefab", dot, "queueSize", 20);
            GameObject message = WorldText("WorldMessage");
            Add<Animator>(message).runtimeAnimatorController = Clips("WorldSpaceMessageShow");
            Add<ObjectPoolQueue>(Make("WorldMessages", pools.transform), "poolId", Asset<PoolId>(BattleData + "Pools/WorldMessages"), "prefab", message, "queueSize", 2);
            Add<WorldMessagePopUp>(Make("WorldMessagePopUp", clientRoot), "worldMessagePoolId", Asset<PoolId>(BattleData + "Pools/WorldMessages"));

            GameObject ghost = Make("EntityGhost", clientRoot);
            Add<EntityGhostText>(ghost, "nameText", WorldLabel("Name", ghost.transform), "levelText", WorldLabel("Level", ghost.transform),
                "levelId", Placeholder("Dynamic"), "levelContentId", Content("BattleGhostLevel"), "turretBlackList", new[] { Asset<EntityId>("Data/Towers/ship-building") });
            Add<EntityGhost>(ghost);
            GameObject tower = Make("Tower", ghost.transform);
            GameObject cantAfford = Make("CantAfford", ghost.transform);
            Add<SpriteRenderer>(cantAfford);
            GameObject light = Make("AreaOfInfluence", ghost.transform);
            Add<EntityGhostTowerVisual>(ghost, "towerVisual", tower, "cantAffordGameObject", cantAfford, "aoiLight", Add<FloodFill>(light),
                "visualGhostHead", GhostSkeleton("Head", tower.transform), "visualGhostBase", GhostSkeleton("Base", tower.transform),
                "costStat", Stat("EnergyCost"), "aoiRadiusStat", Stat("AoiRadius"), "visualHeadID", Asset<BootstrapId>(BattleData + "Bootstrap/Visual"));
            GameObject radius = Make("SpellRadius", ghost.transform);
            Add<SpriteRenderer>(radius);
            Add<EntityGhostSpellVisual>(ghost, "aoeRangeVisual", radius);
            Add<EntityGhostWrenches>(ghost, "poolId", Asset<PoolId>(BattleData + "Pools/BuildDots"), "baseWrenchTransparency", 0.3f,
                "defaultBuildDot", Json<SpriteAtlasReference>("{\"spriteAtlasName\":\"ClientUIAtlas\",\"spriteName\":\"BuildDot\"}"));
            tower.SetActive(false);
            cantAfford.SetActive(false);
            light.SetActive(false);
            radius.SetActive(false);
        }

        private static VisualGhost GhostSkeleton(string name, Transform parent)
        {
            GameObject go = Make(name, parent);
            Add<SkeletonAnimation>(go);
            return Add<VisualGhost>(go);
        }

        private static LocalizedTextSetter WorldLabel(string name, Transform parent)
        {
            GameObject go = Make(name, parent);
            Add<TextMeshPro>(go);
            return Add<LocalizedTextSetter>(go);
        }

        /// <summary>
        /// The hotbar: a slot per card in hand (each card dragged from its hitbox, marked affordable or not, its cost shown),
        /// the next card's preview, and the backing where a dragged card is dropped back.
        /// </summary>
        private static void BattleHotbar(GameObject hotbar)
        {
            ((RectTransform)hotbar.transform).sizeDelta = new Vector2(800, 200);
            Add<EmptyImage>(hotbar);
            Add<HotbarBacking>(hotbar);
            Add<HorizontalLayoutGroup>(hotbar).spacing = 20;

            GameObject slot = Prefab("HotbarSlot");
            slot.AddComponent<RectTransform>().sizeDelta = new Vector2(150, 180);

            GameObject card = Prefab("HotbarEntry");
            card.AddComponent<RectTransform>().sizeDelta = Vector2.zero;
            GameObject button = Make("Button", card.transform);
            button.AddComponent<RectTransform>().sizeDelta = new Vector2(150, 180);
            GameObject cost = Make("Cost", card.transform);
            Add<HotbarEntry>(card, "canAfford", Json<HotbarEntryState>("{\"interactable\":true,\"iconColor\":{\"r\":1,\"g\":1,\"b\":1,\"a\":1}}"),
                "cantAfford", Json<HotbarEntryState>("{\"interactable\":false,\"iconColor\":{\"r\":0.5,\"g\":0.5,\"b\":0.5,\"a\":1}}"),
                "doRadial", true, "icon", Add<Image>(Make("Icon", card.transform)), "button", Add<EmptyImage>(button),
                "affordIcon", Add<Image>(Make("AffordIcon", cost.transform)), "charge", Add<Image>(Make("Charge", card.transform)),
                "overlay", Add<Image>(Make("Overlay", card.transform)), "dynamicValueId", Placeholder("Dynamic"), "costText", Text("CostText", cost.transform, "Dynamic"),
                "costStat", Stat("EnergyCost"), "frame", Add<Image>(Make("Frame", card.transform)), "framesByRarity", Asset<RarityFrameMapping>("Data/Roster/RarityFrames"),
                "group", Add<CanvasGroup>(card), "costElementContainer", cost, "wouldPlaceOffset", new Vector2(0, 150));
            Add<HotbarEntryHitbox>(button, "root", card.GetComponent<HotbarEntry>());

            GameObject next = Make("Next", hotbar.transform.parent);
            GameObject nextCard = Make("Card", next.transform);
            nextCard.AddComponent<RectTransform>();
            Add<HotbarManager>(hotbar, "hotbarEntryContainerPrefab", slot, "hotbarEntryPrefab", card, "nextEntityRoot", next, "nextEntityContainer", nextCard);
        }

        /// <summary>
        /// The battle's HUD on the client: the top bar (names, ranks, timer, stars, ship health), the bottom bar that slides in, the
        /// entrance's fade, names and waiting message, the ship placement prompt, the message pop-up, the outcome banner and the
        /// end screen.
        /// </summary>
        private static void BattleHud(Transform clientRoot)
        {
            GameObject canvas = Make("BattleCanvas", clientRoot);
            Add<Canvas>(canvas);
            Add<GraphicRaycaster>(canvas);
            Add<EventSystem>(Make("EventSystem", clientRoot));

            GameObject topBar = Make("TopBar", canvas.transform);
            Add<UIColourCoordinator>(topBar, "friendlyColor", new Color(0.2f, 0.5f, 1f), "enemyColor", new Color(1f, 0.25f, 0.2f));
            Add<Animator>(topBar);
            Element(topBar, "TopBar");
            Add<RoundTimerDisplay>(topBar, "timerHeader", Text("TimerHeader", topBar.transform, "BattleTimerHeader"),
                "textAnimator", Add<Animator>(Text("Timer", topBar.transform, "BattleTimer").gameObject),
                "tenSecondWarning", Animated("TenSecondWarning", topBar.transform), "thirtySecondWarning", Animated("ThirtySecondWarning", topBar.transform),
                "extraSecondsMessage", Animated("ExtraSeconds", topBar.transform), "extraEnergyMessage", Animated("ExtraEnergy", topBar.transform));
            GameObject stars = Make("Stars", topBar.transform);
            Add<StarCountDisplay>(stars, "dynamicValue", Placeholder("Dynamic"), "teamOneCount", Text("TeamOne", stars.transform, "Dynamic"),
                "teamTwoCount", Text("TeamTwo", stars.transform, "Dynamic"));
            GameObject health = Make("ShipHealth", topBar.transform);
            Add<ProgressIndicatorDisplay>(health, "playerOneHealth", Add<Image>(Make("OneHealth", health.transform)),
                "playerOneOneStarBar", Add<Image>(Make("OneOneStar", health.transform)), "playerOneTwoStarBar", Add<Image>(Make("OneTwoStars", health.transform)),
                "teamOneHealth", Text("OneHealthText", health.transform, "Dynamic"),
                "playerTwoHealth", Add<Image>(Make("TwoHealth", health.transform)),
                "playerTwoOneStarBar", Add<Image>(Make("TwoOneStar", health.transform)), "playerTwoTwoStarBar", Add<Image>(Make("TwoTwoStars", health.transform)),
                "teamTwoHealth", Text("TwoHealthText", health.transform, "Dynamic"),
                "playerOneDisconnection", DisconnectionBadge("OneDisconnected", health.transform), "playerTwoDisconnection", DisconnectionBadge("TwoDisconnected", health.transform),
                "lerpSpeed", 5f);

            GameObject bottomBar = Make("BottomBar", canvas.transform);
            Element(bottomBar, "BottomBar");
            RectTransform bottomRect = bottomBar.AddComponent<RectTransform>();
            GameObject energy = Make("Energy", bottomBar.transform);
            GameObject hotbar = Make("Hotbar", bottomBar.transform);
            ThemedButton chat = Button("ChatButton", bottomBar.transform);
            Add<EntranceBottomBarSlideIn>(bottomBar, "bottomBar", bottomRect, "chatButton", chat.GetComponent<RectTransform>(),
                "energyDisplay", energy.AddComponent<RectTransform>(), "hotbar", hotbar.AddComponent<RectTransform>());
            Add<PlayerCurrencyLocalization>(energy, "inGameCurrentPlayerGold", Placeholder("BattleGold"), "maxIngameGoldId", Placeholder("BattleMaxGold"),
                "maxGoldDisplay", Text("Gold", energy.transform, "BattleGold"));
            BattleHotbar(hotbar);
            BattleChat(canvas.transform, chat);

            GameObject entrance = Make("Entrance", canvas.transform);
            GameObject fade = Make("Fade", entrance.transform);
            GameObject waiting = Make("Waiting", entrance.transform);
            Text("Message", waiting.transform, "BattleWaitingForOpponent");
            GameObject names = Make("Names", entrance.transform);
            Add<MatchEntranceReference>(entrance, "topBarAnimator", topBar.GetComponent<Animator>(), "waitingMessageGroup", Add<CanvasGroup>(waiting),
                "nameDisplay", Add<Animator>(names), "fadeControl", Add<EntranceFadeControl>(fade, "fadeInImage", Add<Image>(fade),
                    "fadeInCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0))));

            GameObject placement = Make("ShipPlacement", canvas.transform);
            GameObject countdown = Text("Countdown", placement.transform, "BattleCountdown").gameObject;
            Add<BattleMessageTweener>(countdown);
            Add<ShipPlacementDisplay>(placement, "display", Text("PlaceShip", placement.transform, "BattlePlaceShip").gameObject,
                "battleMessageUpdater", Add<BattleMessageStringUpdater>(countdown));
            countdown.transform.localScale = Vector3.zero;

            GameObject popUp = Make("MessagePopUp", canvas.transform);
            popUp.AddComponent<RectTransform>();
            LocalizedTextSetter message = Text("Message", popUp.transform, (string)null);
            Add<MessagePopUp>(popUp, "message", message, "verticalTextFit", Add<VerticalTextFit>(message.gameObject), "messageAnimator", Add<Animator>(popUp));

            Element(Make("StarCanvas", canvas.transform), "StarCanvas");

            LocalizedTextSetter castleMessage = Text("CastleMessage", canvas.transform, "BattleWaitingForShips");
            castleMessage.GetComponent<TextMeshProUGUI>().enabled = false;
            Element(castleMessage.gameObject, "CastleMessage");
            GameObject blocking = Make("UiBlocking", canvas.transform);
            GameObject blocker = Inactive("UiBlocker", blocking.transform);
            Add<Image>(blocker);
            Add<SceneElement>(blocking, "reference", Element("UiBlocker"), "targetOverride", blocker);

            GameObject outcome = Make("Outcome", canvas.transform);
            Add<OutcomeMessage>(outcome, "textSetter", Text("Text", outcome.transform, (string)null), "winContentId", Content("BattleVictory"),
                "lossContentId", Content("BattleDefeat"), "drawContentId", Content("BattleDraw"), "outComeAnimator", Add<Animator>(outcome));

            BattleNames(topBar.transform);
            BattleEndScreen(canvas.transform, clientRoot);
            Add<CinematicEnding>(Make("CinematicEnding", clientRoot), "cutsceneTime", 2f, "cameraAcceleration", 2f, "timeDeceleration", 0.5f,
                "zoomLevel", 10f, "castleId", Asset<EntityId>("Data/Towers/ship-building"), "timeToShowOutcome", 1f,
                "topBarRef", Element("TopBar"), "bottomBarRef", Element("BottomBar"), "uiBlockerRef", Element("UiBlocker"));
        }

        /// <summary>
        /// The emotes: the chat button opens the options (one per emote of Data/ChatOptions/DefaultEmotes), an option sends its emote,
        /// which the bubble on its sender's side shows (each bubble with its Spine emote, bootstrapped, and its text).
        /// </summary>
        private static void BattleChat(Transform canvas, ThemedButton chat)
        {
            UnityEventTools.AddPersistentListener(chat.onClick, Add<ChatButton>(chat.gameObject).Toggle);

            GameObject options = Make("ChatOptions", canvas);
            ChatOptionsManager manager = Add<ChatOptionsManager>(options, "animator", Add<Animator>(options));
            var chatOptions = new ChatOption[4];
            for (int i = 0; i < chatOptions.Length; i++)
            {
                ThemedButton button = Button("Option" + i, options.transform);
                LocalizedTextSetter text = button.GetComponentInChildren<LocalizedTextSetter>(true);
                text.gameObject.SetActive(false);
                GameObject image = Inactive("Image", button.transform);
                chatOptions[i] = Add<ChatOption>(button.gameObject, "index", i, "text", text, "image", Add<Image>(image));
                UnityEventTools.AddPersistentListener(button.onClick, chatOptions[i].SendRequest);
                UnityEventTools.AddPersistentListener(button.onClick, manager.Close);
            }
            Add<ChatButtonUpdater>(options, "chatOptions", chatOptions);

            GameObject spine = Prefab("EmoteSpine");
            Add<SkeletonObjectUI>(spine, "SkeletonChildObject", Add<SkeletonGraphic>(Make("Skeleton", spine.transform)));
            foreach (string side in new[] { "TeamOneChat", "TeamTwoChat" })
            {
                GameObject bubble = Make(side, canvas);
                Element(bubble, side);
                Add<Animator>(bubble);
                GameObject container = Make("Container", bubble.transform);
                GameObject emoteRoot = Make("Emote", container.transform);
                Add<Bootstrapper>(emoteRoot, "rootId", Asset<BootstrapId>(BattleData + "Bootstrap/Root"));
                VisualSpineUI emote = Add<VisualSpineUI>(emoteRoot, "spinePrefab", spine, "parentID", Asset<BootstrapId>(BattleData + "Bootstrap/Root"),
                    "selfID", Asset<BootstrapId>(BattleData + "Bootstrap/Visual"), "skeletonDataAsset", Asset<SkeletonDataAsset>(BattleData + "Spine/Emote"), "setSkin", true);
                Add<ChatUI>(bubble, "chatEmoteSpine", emote, "chatText", Text("Text", container.transform, (string)null), "chatContainer", container.transform,
                    "chatBubble", Make("Bubble", container.transform));
            }
        }

        /// <summary>Each side's name with its flag, and its rank, on the top bar.</summary>
        private static void BattleNames(Transform topBar)
        {
            foreach (TeamID team in new[] { TeamID.TeamOne, TeamID.TeamTwo })
            {
                GameObject side = Make(team.ToString(), topBar);
                Add<DisplayName>(Text("Name", side.transform, "BattlePlayerNameFlag").gameObject, "team", team, "playerNameId", Placeholder("PlayerName"),
                    "countryCodeId", Placeholder("BattleCountryCode"), "flagsAtoL", Asset<TMP_SpriteAsset>(BattleData + "FlagsAtoL"),
                    "flagsMtoZ", Asset<TMP_SpriteAsset>(BattleData + "FlagsMtoZ"), "flaglessNameContent", Content("BattlePlayerName"));
                Add<DisplayRank>(side, "team", team, "dynamicId", Placeholder("Dynamic"), "text", Text("RankLabel", side.transform, "BattleRankLabel"),
                    "rankLabel", Text("Rank", side.transform, "Dynamic"));
            }
        }

        /// <summary>
        /// The end screen: the outcome on the local team's panel, the score in stars, both decks' cards, the rating change and the
        /// crate won; its button goes back to the metagame (the client stops, the loading screen opens on MainLoading's loading).
        /// The match's reward and its display are on an object active from the start, so the reward is shown as it is given, before
        /// the end screen hides what a training does not show.
        /// </summary>
        private static void BattleEndScreen(Transform canvas, Transform clientRoot)
        {
            GameObject end = Make("EndScreen", canvas);
            GameObject panel = Make("Panel", end.transform);
            GameObject card = Prefab("EndScreenCard");
            Add<EndScreenTurretCard>(card, "CardFrame", Add<Image>(Make("Frame", card.transform)), "CardIcon", Add<Image>(Make("Icon", card.transform)),
                "CardLevelTextSetter", Text("Level", card.transform, "BattleGhostLevel"));
            var teams = new TeamDisplay[2];
            var containers = new ContainerDisplay[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject team = Make("Team" + (i + 1), panel.transform);
                teams[i] = Json<TeamDisplay>("{}");
                teams[i].HeaderFrame = Add<Image>(Make("Header", team.transform));
                teams[i].BodyFrame = Add<Image>(Make("Body", team.transform));
                typeof(TeamDisplay).GetField("outcomeTextSetter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(teams[i], Text("Outcome", team.transform, (string)null));
                containers[i] = new ContainerDisplay { TopRow = Make("TopRow", team.transform), BottomRow = Make("BottomRow", team.transform) };
                Add<EndScreenStars>(Make("Stars", team.transform), "myTeam", (TeamID)(i + 1),
                    "stars", Enumerable.Range(0, 3).Select(n => Add<Image>(Make("Star" + n, team.transform))).ToArray());
            }
            Add<EndScreenScore>(end, "leftScore", Placeholder("BattleMyScore"), "rightScore", Placeholder("BattleTheirScore"),
                "scoreSetter", Text("Score", panel.transform, "BattleScore"));
            Add<EndScreenTurretCardDisplay>(end, "ExclusionTurrets", new[] { Asset<EntityId>("Data/Towers/ship-building") },
                "leftContainerDisplay", containers[0], "rightContainerDisplay", containers[1], "frameMapping", Asset<RarityFrameMapping>("Data/Roster/RarityFrames"),
                "turretCardObject", card, "levelPlaceHolder", Placeholder("Dynamic"));
            GameObject rewards = Make("Rewards", panel.transform);
            GameObject header = Inactive("RewardHeader", rewards.transform);
            GameObject crate = Inactive("Crate", rewards.transform);
            GameObject left = Inactive("LeftRating", rewards.transform);
            GameObject right = Inactive("RightRating", rewards.transform);
            // The match's reward and the campaign's progress on both sides: the server stores the progress, the client's reward goes to CloudScript.
            GameObject reward = Make("MatchReward");
            Add<MatchRewardComponent>(reward);
            Add<UpdateCampaignProgress>(reward, "tutorials", Asset<Assets.Scripts.Tutorial.TutorialCollection>("Data/Tutorial/Campaign/Tutorials"));
            Add<EndScreenMatchRewards>(Make("MatchRewards", clientRoot), "leftRatingRoot", left, "rightRatingRoot", right, "rewardHeader", header, "crateRewardRoot", crate,
                "leftTextSetter", Text("Text", left.transform, (string)null), "rightTextSetter", Text("Text", right.transform, (string)null),
                "crateRewardText", Text("Name", crate.transform, (string)null), "playfabItems", Asset<PlayfabItemList>("Data/Home/Crates/Crates"),
                "crateRewardIcon", Add<Image>(Make("Icon", crate.transform)), "plusDynamicContent", Content("BattleRatingUp"),
                "minusDynamicContent", Content("BattleRatingDown"), "neutralContent", Content("Dynamic"),
                "positiveColor", Color.green, "negativeColor", Color.red, "neutralColor", Color.white);
            Add<EndScreenDisplay>(end, "endScreen", panel, "objectsToDisableOnTraining", new[] { left, right },
                "team1Display", teams[0], "team2Display", teams[1], "drawContentId", Content("BattleDraw"), "winContentId", Content("BattleVictory"),
                "loseContentId", Content("BattleDefeat"));

            ThemedButton back = Button("Continue", panel.transform, "ButtonContinue");
            var metagame = Add<Assets.Scripts.Utilities.LoadScene>(back.gameObject, "scene", Scene(FirstScene));
            var onOpen = new EmptyEvent();
            onOpen.Add(metagame.Load);
            var process = Add<LoadingProcess>(back.gameObject, "processData", Asset<LoadingProcessData>("Data/Loading/Restart"), "onLoadingScreenOpen", onOpen);
            UnityEventTools.AddPersistentListener(back.onClick, Add<StopNetworkClient>(back.gameObject).Stop);
            UnityEventTools.AddPersistentListener(back.onClick, process.StartProcess);
            panel.SetActive(false);
        }

        /// <summary>The star that flies to a team's count when the team earns one.</summary>
        private static GameObject AnimatedStar()
        {
            GameObject star = Prefab("AnimatedStar");
            Add<Image>(star);
            Add<Animator>(star);
            Add<AnimatedStar>(star);
            return star;
        }

        /// <summary>An animator's controller as far as the code reads it: the lengths of its named clips (one second each).</summary>
        private static RuntimeAnimatorController Clips(params string[] names)
        {
            return new RuntimeAnimatorController { animationClips = names.Select(n => new AnimationClip { name = n, length = 1f }).ToArray() };
        }

        private static GameObject Animated(string name, Transform parent)
        {
            GameObject go = Inactive(name, parent);
            Add<Animator>(go);
            return go;
        }

        private static GameObject Inactive(string name, Transform parent)
        {
            GameObject go = Make(name, parent);
            go.SetActive(false);
            return go;
        }

        private static SceneElementReference Element(string name) { return Asset<SceneElementReference>(BattleData + "SceneElements/" + name); }

        private static void Element(GameObject go, string name) { Add<SceneElement>(go, "reference", Element(name)); }

        private static Assets.Scripts.Battles.Stats.Stat Stat(string name) { return Asset<Assets.Scripts.Battles.Stats.Stat>("Data/Stats/" + name); }
    }
}

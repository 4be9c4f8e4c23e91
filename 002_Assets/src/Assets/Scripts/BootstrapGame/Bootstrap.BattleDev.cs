using System.Linq;
using System.Reflection;
using Asset.Scripts.Tutorial;
using Asset.Scripts.Tutorial.Pointer;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Developer.Cheats;
using Assets.Scripts.Developer.DebugDisplay;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Tutorial.Dude;
using Assets.Scripts.Tutorial.Pointer;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Tooltip;
using Assets.Scripts.Utilities;
using Spine.Unity;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The battle's developer tools (D1, D4) and its tutorial (D6, D7).
    /// The cheats sit on the user, in both programs (the server finds the cheat its user's command names); a development build's HUD
    /// lists them in the cheat menu (Tab) and holds the debug read-outs the debug manager's touch toggles (income, map, server
    /// address, build hash) and the click tracer; the error count gates itself on the build. What the code does not gate itself is
    /// development-only: a release build's scene does not hold it.
    /// The tutorial: the training mode's prefab (a client's), whose steps the tutorial manager runs, and the dude, the drone, the
    /// pointing hand that its steps show.
    /// </summary>
    public static partial class Bootstrap
    {
        private const string TutorialData = "Data/Tutorial/Battle/";

        private static GameObject trainingTutorial;

        /// <summary>The cheats besides the star and time ones, and the stat cheats that switch a game stat on and off.</summary>
        private static void BattleCheats(GameObject user)
        {
            Add<AddGoldCheat>(user, "Category", CheatCategory.Currency, "FriendlyName", "Add gold", "key", KeyCode.F3);
            Add<ConsumeGoldCheat>(user, "Category", CheatCategory.Currency, "FriendlyName", "Consume gold", "key", KeyCode.F4);
            Add<SkipBattleCountdown>(user, "Category", CheatCategory.Time, "FriendlyName", "Skip countdown", "key", KeyCode.F5);
            Add<InfiniteTimeCheat>(user, "Category", CheatCategory.Time, "FriendlyName", "Infinite time", "key", KeyCode.F6);
            Add<BuildTimeCheat>(user, "Type", CheatType.Toggle, "Category", CheatCategory.Stats, "FriendlyName", "Fast building", "key", KeyCode.F7,
                "stats", new[] { new StatValuePair { Level = StatLevel.Game, Stat = Stat("BuildTime"), Modifier = -0.9f } });
            Add<CooldownCheat>(user, "Type", CheatType.Toggle, "Category", CheatCategory.Stats, "FriendlyName", "Fast cooldown", "key", KeyCode.F8,
                "stats", new[] { new StatValuePair { Level = StatLevel.Game, Stat = Stat("Cooldown"), Modifier = -0.9f } });
            Add<LongArcCheat>(user, "Type", CheatType.Toggle, "Category", CheatCategory.Stats, "FriendlyName", "Long arc", "key", KeyCode.F9,
                "stats", new[] { new StatValuePair { Level = StatLevel.Game, Stat = Stat("ArcLength"), Modifier = 2f } });
        }

        /// <summary>The battle's client root: the tutorial's manager and characters, and in a development build the cheat menu and the debug read-outs.</summary>
        private static void BattleDev(Transform clientRoot)
        {
            Transform canvas = clientRoot.Find("BattleCanvas");
            GameObject errors = Make("Errors", canvas);
            TextMeshProUGUI count = Add<TextMeshProUGUI>(errors);
            count.enabled = false;
            Add<VisualErrorIndicator>(errors, "text", count, "filterOnType", new[] { LogType.Error, LogType.Exception });
            BattleTutorial(clientRoot, canvas);
            if (!Debug.isDebugBuild)
            {
                return;
            }
            Add<ClickTracer>(clientRoot.Find("EventSystem").gameObject);
            CheatMenu(canvas);

            GameObject debug = Make("Debug", canvas);
            DebugReadout<IncomeDisplay>(debug, "Income", "Income {0}", KeyCode.F3);
            DebugReadout<MapDisplay>(debug, "Map", "Map {0}", KeyCode.F4);
            DebugReadout<NetworkAddressDisplay>(debug, "Address", "Server {0}", KeyCode.F5, "displayWho", NetworkConnection.Server);
            DebugReadout<BuildHashDisplay>(debug, "BuildHash", "Build {0}", KeyCode.F6);
        }

        /// <summary>A read-out's text (its format), hidden until the debug manager shows its debug objects.</summary>
        private static void DebugReadout<T>(GameObject debug, string name, string format, KeyCode key, params object[] fields) where T : Component
        {
            GameObject readout = Make(name, debug.transform);
            readout.SetActive(false);
            Add<TextMeshProUGUI>(readout).text = format;
            Add<T>(readout, fields);
            Add<DebugObject>(debug, "registerChild", true, "childObject", readout, "toggleKey", key);
        }

        /// <summary>The cheat menu: Tab shows its list, one entry per cheat under its category's header, a toggle cheat with its on/off sprite.</summary>
        private static void CheatMenu(Transform canvas)
        {
            GameObject root = Make("CheatMenu", canvas);
            GameObject menu = Make("Menu", root.transform);
            GameObject content = Make("Content", menu.transform);
            menu.SetActive(false);

            GameObject header = Prefab("CheatCategory");
            Add<TextMeshProUGUI>(header);
            GameObject entry = Prefab("CheatMenuEntry");
            GameObject toggle = Make("Toggle", entry.transform);
            GameObject activate = Make("Activate", entry.transform);
            Add<Image>(activate);
            Sprite on = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            on.name = "ToggleOn";
            Sprite off = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            off.name = "ToggleOff";
            Image toggleImage = Add<Image>(toggle);
            toggleImage.sprite = off;
            GameObject label = Make("Text", entry.transform);
            CheatMenuEntry cheat = Add<CheatMenuEntry>(entry, "text", Add<TextMeshProUGUI>(label), "toggleImage", toggleImage, "toggleOnSprite", on,
                "toggleOffSprite", off, "toggleObject", toggle, "activateObject", activate, "categoryNamePrefab", header);
            Add<Image>(entry);
            UnityEventTools.AddPersistentListener(Add<Button>(entry).onClick, cheat.OnClick);

            Add<CheatMenu>(root, "contentParent", content.transform, "entryPrefab", entry, "menuObject", menu);
        }

        /// <summary>
        /// The tutorial's manager, which runs the training mode's tutorial (its prefab spawned on the client by the mode), and what its
        /// steps show: the dude and the drone with their speech bubbles, and the hand that points from the hotbar to where a card goes.
        /// </summary>
        private static void BattleTutorial(Transform clientRoot, Transform canvas)
        {
            Add<TutorialManager>(Make("TutorialManager", clientRoot));

            GameObject ui = Make("Tutorial", canvas);
            RectTransform uiRect = ui.AddComponent<RectTransform>();
            uiRect.sizeDelta = new Vector2(1920, 1080);

            GameObject dude = Make("Dude", ui.transform);
            RectTransform dudeImage = dude.AddComponent<RectTransform>();
            GameObject padding = Make("Padding", dude.transform);
            GameObject dudeVisual = Make("Visual", padding.transform);
            Add<Image>(dudeVisual);
            GameObject bubble = Make("Bubble", padding.transform);
            Add<Image>(bubble);
            GameObject text = Make("Text", bubble.transform);
            var tails = new[] { "TopTail", "SideTail", "BottomTail" }.Select(n => Make(n, bubble.transform)).ToArray();
            var curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            Add<DudeManager>(dude, "dudeImage", dudeImage, "dudeRect", dudeVisual.AddComponent<RectTransform>(), "dudePaddingRect", padding.AddComponent<RectTransform>(),
                "bubbleRect", bubble.AddComponent<RectTransform>(), "textRect", text.AddComponent<RectTransform>(), "textSetter", Add<TextMeshProUGUI>(text),
                "topTail", tails[0], "sideTail", tails[1], "bottomTail", tails[2], "dudeCurve", curve, "textCurve", curve, "speed", 4f);
            padding.transform.localScale = new Vector3(0, 0, 1);
            bubble.transform.localScale = new Vector3(0, 0, 1);

            GameObject drone = Make("Drone", ui.transform);
            GameObject droneVisual = Make("Visual", drone.transform);
            Add<Image>(droneVisual);
            GameObject droneBubble = Make("Bubble", drone.transform);
            Add<Image>(droneBubble);
            GameObject droneText = Make("Text", droneBubble.transform);
            Add<TutorialCharacterManager>(Make("DroneManager", ui.transform), "drone", drone.AddComponent<RectTransform>(), "droneVisual", droneVisual.AddComponent<RectTransform>(),
                "textBubble", droneBubble.AddComponent<RectTransform>(), "text", Add<TextMeshProUGUI>(droneText));
            drone.SetActive(false);
            droneBubble.SetActive(false);

            GameObject hand = Make("Pointer", ui.transform);
            RectTransform handRect = hand.AddComponent<RectTransform>();
            SkeletonDataAsset handSpine = Asset<SkeletonDataAsset>(BattleData + "Spine/Pointer");
            SkeletonGraphic skeleton = Add<SkeletonGraphic>(hand, "skeletonDataAsset", handSpine);
            skeleton.color = new Color(1, 1, 1, 0);
            Add<SkeletonGraphicSpinePlayer>(hand);
            Add<PointerManager>(hand, "spineColour", skeleton, "spineData", handSpine, "handTransform", handRect, "canvasRectTransform", uiRect,
                "guideTransform", Make("PointerGuide", clientRoot).transform);

            // The tutorial's characters and hand show over the battle without catching the player's touches.
            foreach (Graphic graphic in ui.GetComponentsInChildren<Graphic>(true))
            {
                graphic.raycastTarget = false;
            }

            if (trainingTutorial == null)
            {
                trainingTutorial = TrainingTutorial();
            }
            GameMode training = Asset<GameMode>("Data/GameModes/Training");
            if (!training.Prefabs.Any(p => (GameObject)SpawnEntryPrefab.GetValue(p) == trainingTutorial))
            {
                var entry = new PrefabSpawnEntry();
                typeof(PrefabSpawnEntry).GetField("mode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(entry, PrefabSpawnMode.ClientOnly);
                SpawnEntryPrefab.SetValue(entry, trainingTutorial);
                training.Prefabs = training.Prefabs.Concat(new[] { entry }).ToArray();
            }
        }

        private static readonly FieldInfo SpawnEntryPrefab = typeof(PrefabSpawnEntry).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// The training's tutorial, which the training mode spawns on the client: its steps in order, each waiting for the player's move.
        /// The cards dealt; the ship dragged onto the player's side; the deck dealt; a turret placed in front of the ship (the hand holding only the turret);
        /// then, the hand whole again, the enemy ship aimed at and shot (its reticule shown), hit, and a star earned.
        /// The player plays the training on team two, on the map's right; the enemy ship stands where the map places it, on its left.
        /// </summary>
        private static GameObject TrainingTutorial()
        {
            GameObject tutorial = Prefab("TrainingTutorial");
            Add<TutorialComponent>(tutorial, "tutorial", Asset<TutorialId>("Data/Tutorial/Campaign/Training"));
            Add<TutorialRegisterOnSpawn>(tutorial, "team", TeamID.TeamOne, "entityId", Asset<EntityId>("Data/Towers/ship-building"),
                "registryId", Asset<TutorialRegistryId>(TutorialData + "EnemyShip"));
            Transform shipSpot = Spot(tutorial, "ShipSpot", new Vector2(15, 3));
            Transform turretSpot = Spot(tutorial, "TurretSpot", new Vector2(9, 2));
            Transform handSpot = Spot(tutorial, "HandSpot", new Vector2(6, -6));
            Transform enemySpot = Spot(tutorial, "EnemyShipSpot", new Vector2(-22, 1.2f));
            GameObject reticule = Make("Reticule", enemySpot);
            Add<SpriteRenderer>(reticule);
            reticule.SetActive(false);
            EntityId ship = Asset<EntityId>("Data/Towers/ship-building");
            EntityId turret = Asset<EntityId>("Data/Towers/basic-turret-building");

            TutorialStateComponent step = Step(tutorial, "Cards", null, ScreenSide.Right);
            TutorialCharacterCaller drone = Add<TutorialCharacterCaller>(step.gameObject, "screenSide", ScreenSide.Left, "defaultPosition", TutorialCharacterPosition.Top,
                "textAlignment", TooltipAlignment.BOTTOM, "textContent", Content("TutorialCards"));
            PersistOn((EmptyEvent)Field(step, "onStateStart"), drone.ShowCharacter);
            PersistOn((EmptyEvent)Field(step, "onStateStart"), drone.ShowText);
            OnHandChanged dealt = Reaction<OnHandChanged>(step, "onHandChanged", new EmptyEvent());
            Next(step, (EmptyEvent)Field(dealt, "onHandChanged"), drone.HideBoth);

            step = Step(tutorial, "PlaceShip", "TutorialPlaceShip", ScreenSide.Right);
            PointerCaller pointer = Pointer(step, handSpot, shipSpot);
            OnEntityDropped dropped = Reaction<OnEntityDropped>(step, "id", ship, "entityId", Asset<TutorialRegistryId>(TutorialData + "Ship"), "onSpawnEntity", new EmptyEvent());
            Next(step, (EmptyEvent)Field(dropped, "onSpawnEntity"), pointer.HidePointer, step.GetComponent<DudeCaller>().HideDude);

            // The deck's cards come at the match entrance's end, once the enemy ship is placed too and the countdown is over.
            step = Step(tutorial, "Deck", null, ScreenSide.Right);
            Next(step, (EmptyEvent)Field(Reaction<OnHandChanged>(step, "onHandChanged", new EmptyEvent()), "onHandChanged"));

            step = Step(tutorial, "PlaceTurret", "TutorialPlaceTurret", ScreenSide.Right);
            HandLimiter limiter = Add<HandLimiter>(step.gameObject, "entities", new[] { turret });
            UnityEventTools.AddPersistentListener((UnityEvent)Field(step, "onEnableCards"), limiter.LimitHand);
            pointer = Pointer(step, handSpot, turretSpot);
            OnSpawnedEntity spawned = Reaction<OnSpawnedEntity>(step, "acceptableIds", new[] { turret }, "entityId", Asset<TutorialRegistryId>(TutorialData + "Turret"),
                "onSpawnEntity", new EmptyEvent());
            PersistOn((EmptyEvent)Field(spawned, "onSpawnEntity"), limiter.UnlimitHand);
            Next(step, (EmptyEvent)Field(spawned, "onSpawnEntity"), pointer.HidePointer);

            step = Step(tutorial, "Fire", "TutorialFire", ScreenSide.Left);
            TutorialReticuleEnabler aim = Add<TutorialReticuleEnabler>(step.gameObject, "reticuleObject", reticule);
            PersistOn((EmptyEvent)Field(step, "onStateStart"), aim.ShowReticule);
            // From this step on, only a shot toward the enemy ship is let through (its aim enforcement on the placed turret).
            Add<TutorialRegistryObject>(step.gameObject, "entityId", Asset<TutorialRegistryId>(TutorialData + "Turret"));
            AddAimEnforcementComponent enforcement = Add<AddAimEnforcementComponent>(step.gameObject, "aimErrorMessage", Content("TutorialAimError"), "angle", 45f,
                "targetPosition", enemySpot);
            PersistOn((EmptyEvent)Field(step, "onStateStart"), enforcement.AddComponent);
            OnActivateAnyTower fired = Reaction<OnActivateAnyTower>(step, "teamId", TeamID.TeamTwo, "onActivateTower", new EmptyEvent());
            Next(step, (EmptyEvent)Field(fired, "onActivateTower"), aim.HideReticule);

            step = Step(tutorial, "Hit", "TutorialHit", ScreenSide.Left);
            OnEntityDamaged hit = Reaction<OnEntityDamaged>(step, "entityId", Asset<TutorialRegistryId>(TutorialData + "EnemyShip"), "onEntityDamaged", new EmptyEvent());
            Next(step, (EmptyEvent)Field(hit, "onEntityDamaged"));

            step = Step(tutorial, "Star", "TutorialStar", ScreenSide.Left);
            DudeCaller dude = step.GetComponent<DudeCaller>();
            OnStarGained star = Reaction<OnStarGained>(step, "filterTeam", TeamID.TeamTwo, "onRecieve", new EmptyEvent());
            Next(step, (EmptyEvent)Field(star, "onRecieve"), dude.HideDude);
            return tutorial;
        }

        private static Transform Spot(GameObject tutorial, string name, Vector2 position)
        {
            GameObject spot = Make(name, tutorial.transform);
            spot.transform.position = position;
            return spot.transform;
        }

        /// <summary>A step of the tutorial, which the dude introduces with its text on the side given when it starts.</summary>
        private static TutorialStateComponent Step(GameObject tutorial, string name, string content, ScreenSide side)
        {
            GameObject go = Make(name, tutorial.transform);
            TutorialStateComponent step = Add<TutorialStateComponent>(go, "onStateStart", new EmptyEvent(), "onEnableCards", new UnityEvent());
            if (content != null)
            {
                DudeCaller dude = Add<DudeCaller>(go, "screenSide", side, "dudePosition", Position.Bottom, "textContent", Content(content));
                dude.enabled = false;
                PersistOn((EmptyEvent)Field(step, "onStateStart"), dude.ShowDude);
            }
            return step;
        }

        /// <summary>The hand dragging from the hotbar to a spot while the step lasts.</summary>
        private static PointerCaller Pointer(TutorialStateComponent step, Transform from, Transform to)
        {
            PointerCaller pointer = Add<PointerCaller>(step.gameObject, "pointerType", PointerType.Drag, "objects", new Object[] { from, to });
            pointer.enabled = false;
            PersistOn((EmptyEvent)Field(step, "onStateStart"), pointer.ShowPointer);
            return pointer;
        }

        /// <summary>A reaction of the step, awake only while its step lasts (its state component enables it).</summary>
        private static T Reaction<T>(TutorialStateComponent step, params object[] fields) where T : TutorialReaction
        {
            T reaction = Add<T>(step.gameObject, fields);
            reaction.enabled = false;
            return reaction;
        }

        /// <summary>When the reaction happens: the calls given, then the next step.</summary>
        private static void Next(TutorialStateComponent step, EmptyEvent reaction, params System.Action[] calls)
        {
            foreach (System.Action call in calls)
            {
                PersistOn(reaction, call);
            }
            PersistOn(reaction, step.Advance);
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}

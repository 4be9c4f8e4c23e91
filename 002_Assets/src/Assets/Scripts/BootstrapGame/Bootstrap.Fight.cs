using System.Reflection;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.AI.Turrets;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Players.PlayerInput.MenuItems;
using Assets.Scripts.Battles.Spells;
using Assets.Scripts.Pooling;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The fight: the spells' keeper, the user's input that aims a tower and fires it (the tower pressed, the slingshot drag, the release that
    /// activates its ability), and the client's pool of the dots that draw a tower's predicted arc. The towers' abilities and
    /// the missiles they fire are their JSON prefabs (the entities in the asset bundles, the missiles under Resources/Prefabs/Battle/Missiles).
    /// </summary>
    public static partial class Bootstrap
    {
        private static void BattleFight(Transform clientRoot)
        {
            if (userPrefab.GetComponent<UserTowerInput>() == null)
            {
                Add<UserTowerInput>(userPrefab, "towerPressLayer", (LayerMask)LayerMask.GetMask("Building"), "towerTag", Asset<Tag>(BattleData + "Tags/Tower"),
                    "collisionRadius", 1.5f);
                Add<UserTowerInputInfo>(userPrefab, "timeBeforeCancelable", 0.2f, "screenCancelRadius", 0.5f, "worldCancelRadius", 1f, "cursorVelocitySmoothing", 10f);
                Add<UserAbilityInput>(userPrefab, "edgeSlideDetectDistance", 0.05f, "edgeSlideDetectSpeed", 20f);
                Add<UserAimInput>(userPrefab, "maxPowerDistance", 6f, "cancelIndicator", Inactive("CancelIndicator", userPrefab.transform));
                TowerMenu();
                // The AI's choice of where to place its turrets (its scripted behaviour decides what and when).
                Add<SimpleAiTurretPlacement>(aiPrefab, "shieldId", Asset<EntityId>("Data/Towers/shield-building"), "shipId", Asset<EntityId>("Data/Towers/ship-building"),
                    "nearMyOwnShip", 0.3f, "nearMyShield", 0.3f, "hatesEnemyShields", 0.5f, "nearFrontLine", 0.6f, "nearEnemyTurret", 0.4f, "nearFriendlyTurret", 0.2f,
                    "behindFriendlyTurret", 0.3f);
            }

            // The spells each team has going, on every side.
            Add<SpellManager>(Make("Spells"));

            // The camera's pixels per world unit, which the user's input reads, from the battle's own camera.
            Add<App>(clientRoot.GetComponentInChildren<Camera>(true).gameObject);

            GameObject dot = Prefab("ArcDot");
            Add<SpriteRenderer>(dot);
            Add<ObjectPoolQueue>(Make("ArcDots", clientRoot), "poolId", Asset<PoolId>(BattleData + "Pools/ArcDots"), "prefab", dot, "queueSize", 40);

            // The terrain's stamps and land blocks, run on every side, with the client's charred ground where it is stamped.
            Add<D2dManager>(Make("Terrain"), "stampMask", (LayerMask)LayerMask.GetMask("World"), "worldMask", (LayerMask)LayerMask.GetMask("World"),
                "charredGroundId", Asset<PoolId>(BattleData + "Pools/CharredGround"), "landBuilderLandPrefab", Resources.Load<GameObject>("Prefabs/Battle/LandBlock"));
            GameObject charred = Prefab("CharredGround");
            Add<SpriteRenderer>(charred);
            Add<ObjectPoolQueue>(Make("CharredGround", clientRoot), "poolId", Asset<PoolId>(BattleData + "Pools/CharredGround"), "prefab", charred, "queueSize", 10);
        }

        /// <summary>
        /// A tower's radial menu, opened by a tap on one of the player's towers: its starburst, and its items on a canvas in the world
        /// by the tower, each pressed and released on its own button (the salvage item's button, with its refund, and the refire item's).
        /// </summary>
        private static void TowerMenu()
        {
            GameObject menu = Make("TowerMenu", userPrefab.transform);
            menu.AddComponent<RectTransform>();
            Add<Canvas>(menu);
            Add<GraphicRaycaster>(menu);
            CanvasGroup group = Add<CanvasGroup>(menu);
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
            MenuItem(userPrefab.GetComponent<SalvageMenuItem>(), "Salvage", menu.transform, -1);
            MenuItem(Add<RefireMenuItem>(userPrefab), "Refire", menu.transform, 1);
            GameObject starburst = Make("Starburst", userPrefab.transform);
            starburst.transform.localScale = Vector3.zero;
            Add<UserMenuInput>(userPrefab, "starurstRotateSpeed", 90f, "starburstScale", 2f, "starburst", Add<SpriteRenderer>(starburst), "menuGroup", group,
                "popupOffset", new Vector2(0, 2));
        }

        /// <summary>A menu item's button, beside the others on the menu's canvas.</summary>
        private static void MenuItem(UserMenuItem item, string name, Transform menu, float x)
        {
            GameObject root = Make(name, menu);
            RectTransform rect = root.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(1.5f, 1.5f);
            rect.anchoredPosition = new Vector2(x, 0);
            Add<Image>(root);
            foreach (var (field, value) in new (string, object)[] { ("button", Add<PointerEvents>(root)), ("root", root) })
            {
                typeof(UserMenuItem).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, value);
            }
        }
    }
}

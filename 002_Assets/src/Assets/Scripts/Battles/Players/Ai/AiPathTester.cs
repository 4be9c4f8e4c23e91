using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.AI;
using Assets.Scripts.Battles.AI.Turrets;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.PlayFab;
using static Assets.Scripts.PlayFab.PlayFabPlayers;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = System.Random;

namespace Assets.Scripts.Battles.Players.Ai
{
    public struct PathActionEntry
    {
        public PathInfo Path;
        public PathAction Action;
        public float Weight;
        public PathActionEntry(PathInfo path, PathAction action, float weight)
        {
            Path = path;
            Action = action;
            Weight = weight;
        }
    }

    [CreateAssetMenu(menuName = "Data/Ai/AiPathTester")]
    public class AiPathTester : ScriptedAiBehaviour
    {
        // Flag set to enable debug data about path descision making.
        private const bool LogActionDecisionMaking = false;


        // Early turret placement bonus.
        private const float FriendlyTurretAdvantage = 1f;
        // Bonus to turret placement when enemy can't shoot front-line turret.
        private const float EnemyTurretAdvantage = 1f;
        // Weight of usefullness of placment of lantern.
        private const float EnemyLanternAdvantage = 0.5f;
        // Multiplied by our affordability of desired turret to reduce hoarding. Clamped [0,0.35].
        private const float ReallyWantToPlaceBuffer = 0.35f;
        // How far away from an already existing lantern can we place a lantern to retake the lantern.
        private const float LanternSpotDistance = 3f;
        //How far away can we get from a lantern and still capture it
        private const float BuildingCheckDistanceForLanternSpot = 1f;

        [Tooltip("How much we care about attacking in general.")]
        [Range(0,1)] [SerializeField]
        private float attackingPriority;
        [Tooltip("How much we care about lanterning in general.")]
        [SerializeField] [Range(0,1)]
        private float lanterningPriority;
        [Range(0, 1)]
        [Tooltip("How much we care about the distance between our front lines when determining if we should place turrets or not.")]
        [SerializeField]
        private float attackingDistancePriority;
        [Range(0,1)] [SerializeField]
        [Tooltip("How much we care about the disparity between # of our turrets and # of enemy turrets when determining if we should place turrets or not.")]
        private float attackingAdvantagePriority;
        [Tooltip(
            "How much we care about how close we are to the enemy ship when determining if we should place turrets or not.")]
        [SerializeField] [Range(0, 1)]
        private float attackingCloseToEnemyShipPriority;
        [Tooltip("How much we care about the distance between our front lines when determining if we should lantern or not.")]
        [SerializeField] [Range(0, 1)]
        private float lanterningDistancePriority;
        [Tooltip("How much we care about how much territory we have vs. our opponent when determining if we should lantern or not.")]
        [SerializeField] [Range(0,1)]
        private float lanterningTerritoryPriority;
        [SerializeField]
        [FormerlySerializedAs("distanceWeightCurve")]
        private AnimationCurve attackingDistanceWeightCurve;

        [SerializeField] private EntityId castleId;
        [SerializeField] private EntityId lanternId;
        [SerializeField] private Stat costStat;
        [SerializeField] private LayerMask buildingMask;

        /// <summary>
        /// A card is considered only when cost plus this buffer fits in current gold. For example,
        /// cost 5 and buffer 2 need 7 gold.
        /// </summary>
        [SerializeField] private int cantAffordBuffer;

        private enum TryPlaceResult
        {
            /// <summary>
            /// TryPlace's result is used only for the debug log in Tick.
            /// </summary>
            DidPlace = 0,
            CantAffordAnything,
            NoNodes,
            NoGoodPlaces,
            SavingUp,
        }
        // EntityDropper we use to place troops and buildings. Assigned on start.
        EntityDropper dropper;
        // The entry that hold our playfab stats.
        PlayerEntry playerEntry;

        //Where we use paths from
        AiPathsUser paths;

        // What turret we currently have in our hand
        EntityHandManager hand;

        // How much money we have access to.
        PlayerCurrency currency;

        //The entity data we use for cloning for our castle.
        Entity castleData;
        // Where we can place our ship.
        AiShipPlacementLocation shipPlacement;
        // Entity database we use for loading.
        EntityDB db;

        // How we get a list of nodes we can place turrets on.
        MapHintManager mapHints;


        // Current path we are trying to place things on.
        PathInfo currentPath;

        // Cached coroutine reference used so we can stop the waiting for building to be able for us to shake off a building.
        Coroutine waitForBuilding;


        // Cache list used for calulating path descisions.
        readonly List<PathActionEntry> pathActions = new List<PathActionEntry>();
        // Cache list used for checking for lantern placement conditions.
        readonly Collider2D[] lanternCheckNonAlloc = new Collider2D[10];

        // Cache list used to see what turrets we saw and try to place them in random order.
        readonly List<AiPlacementWeight> possiblePlacements = new List<AiPlacementWeight>();

        // Cached difficulty variable adjustments
        AiDifficultyDefinition difficulty;
        EntityManager entities;
        Team playerTeam;

        bool isCurrentlyAiming;

        // When the AI next decides what to place.
        float nextDecision;

        /// <summary>
        /// Runs once per copy, from ScriptedAi.Setup, before any Tick, so difficulty is set when
        /// Tick reads it.
        /// </summary>
        public override void Begin(ScriptedAi ai)
        {
            difficulty = ai.Difficulty;
            entities = Singletons.ExternalMainInstance.Get<EntityManager>();
            mapHints = Singletons.ExternalMainInstance.TryGet<MapHintManager>();
            db = Singletons.ExternalMainInstance.TryGet<EntityDB>();
        }

        // Once its player is spawned and the match has started, the AI decides at its difficulty's pace what to place
        public override void Tick(ScriptedAi ai)
        {
            // Player components are cached on the first tick where the player exists. Until then
            // every tick returns here.
            if (dropper == null)
            {
                if (ai.Player == null)
                {
                    return;
                }
                dropper = ai.Player.GetComponent<EntityDropper>();
                hand = ai.Player.GetComponent<EntityHandManager>();
                currency = ai.Player.GetComponent<PlayerCurrency>();
                playerTeam = ai.Player.GetComponent<Team>();
            }
            GameLifeCycle game = Singletons.ExternalMainInstance.Get<GameLifeCycle>();
            // No decisions are made before the match starts, after it ends, or before the
            // scheduled time.
            if (!game.OnMatchStart.Fired || game.OnMatchEnd.Fired || Time.time < nextDecision)
            {
                return;
            }
            // Scheduled before trying, so a failed placement still waits the full slowness.
            // Slowness 2 at time 10 means the next decision comes at 12.
            nextDecision = Time.time + difficulty.DecisionMakingSlowness;
            TryPlaceResult result = TryPlace(ai);
            if (LogActionDecisionMaking)
            {
                Debug.Log("AI placement: " + result);
            }
        }

        // A card of the hand it can afford (the ship's and lanterns' aside), the costlier wanted more when it is saving up, placed
        // where its placement weights want it most
        private TryPlaceResult TryPlace(ScriptedAi ai)
        {
            var stats = ai.Player.GetComponent<StaticEntityStatLoader>();
            // The list is reused, so it is emptied each decision.
            possiblePlacements.Clear();
            foreach (HandEntry card in hand.CurrentHand)
            {
                // Skips cards not in hand, the ship and the lantern. Only lanternId may be left
                // unset; castleId is read without a null check.
                if (!card.InHand || card.Entity.ID == castleId.Id || (lanternId != null && card.Entity.ID == lanternId.Id))
                {
                    continue;
                }
                int cost = stats.Get(card.Entity.ID, costStat).IntValue;
                if (cost + cantAffordBuffer > currency.Currency)
                {
                    continue;
                }
                // Weight is a random 0 to 1 plus cost over max gold, clamped to 0.35. With max
                // gold 10, cost 2 adds 0.2 and cost 4 adds 0.35, so the random part still
                // outweighs cost.
                possiblePlacements.Add(new AiPlacementWeight(card.Entity, UnityEngine.Random.Range(0f, 1f) + Mathf.Clamp(cost / (float)currency.MaxGold, 0, ReallyWantToPlaceBuffer)));
            }
            if (possiblePlacements.Count == 0)
            {
                return TryPlaceResult.CantAffordAnything;
            }
            // The highest weight wins. The sort is stable, so ties go to the earlier card in hand.
            Entity entity = possiblePlacements.OrderByDescending(p => p.Weight).First().Entity;
            Vector2 position;
            if (!ai.GetComponent<SimpleAiTurretPlacement>().TryGetPosition(entity, playerTeam, ai.Player.GetComponent<PlacementLocationRestrictor>(),
                difficulty.DecisionMakingSkill, out position))
            {
                return TryPlaceResult.NoNodes;
            }
            // A null from the dropper means the spawn at that position was refused.
            return dropper.TrySpawnEntity(entity.ID, position, Grids.GameGrid.PlacingNodeDistance) != null ? TryPlaceResult.DidPlace : TryPlaceResult.NoGoodPlaces;
        }
    }
}

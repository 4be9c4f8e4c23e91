using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Battles.Spells;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.AI.Turrets {
	public class SimpleAiShooting : DJBehaviour {
		private const float AngleResolution = 10f;
        private const float ShotIsNearDistance = 3f;
        private const float DeltaTime60Fps = 1 / 60f;

        [SerializeField] private bool targetThingsAtFullHealth = true;
        [SerializeField] private bool targetFriendlies;
        [SerializeField] private bool allowHittingShields = true;

        [SerializeField] private bool doParabolaChecks = true;
        [SerializeField] private float maxAngle = 60;
        [SerializeField] private float minAngle = -60;
        [SerializeField] private Stat projGravityStat;
        [SerializeField] private Tag lanternTag;

        [SerializeField] private bool doAoeChecks;
        [SerializeField] private LayerMask buildingLayer;
        [SerializeField] private Stat aoeRangeStat;
        private StatValue aoeRange;
        private Collider2D[] aoeNonAlloc;

        [ComponentRef] private AbilityManager ability;
        [ComponentRef] private Aimer aimer;
        [ComponentRef] private StatLoader statLoader;
        [ComponentRef] private Team team;
        [ComponentRef] private ArcDrawer myArcDrawer;
        [ComponentRef] private Health health;
        [ComponentRef] private BuildTimer build;
        [SingletonRef] private EntityManager entityManager;
        private StatValue projGravity;
        private readonly List<RaycastHit2D> allHits = new List<RaycastHit2D>();
        private readonly List<EntityComponents> allEntitiesCopy = new List<EntityComponents>(); 
        private readonly List<TargetEntry> potentialTargets = new List<TargetEntry>();
        private ScriptedAi scriptedAi;
        private float yieldedTime;
        private bool didShoot = false;
        private float farthestTargetDist;

        private class TargetEntry {
        }
	}
}

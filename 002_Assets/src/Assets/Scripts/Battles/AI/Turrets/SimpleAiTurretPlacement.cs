/*
 * Picks where an AI places an entity. TryGetPosition scores every grid node that CanPlace allows
 * and keeps the highest. A score sums inspector weights between 0 and 1, each multiplied by a
 * nearness from Near or Nearest that falls from 1 at zero distance towards 0. It then adds a flat
 * bonus for lying behind a friendly turret, applies the map hints' change, and adds random noise
 * that shrinks as skill rises.
 */
using RalneVia.Utils;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia.SingletonSystem;
using RalneVia;
using System;
using System.Linq;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Entities.Tags;
using Assets.Scripts.Battles.Grids;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.Teams;
using UnityEngine;

namespace Assets.Scripts.Battles.AI.Turrets {
	public class SimpleAiTurretPlacement : DJBehaviour {
		[SerializeField] private EntityId shieldId;
		[SerializeField] private EntityId lanternId;
		[SerializeField] private EntityId shipId;
		[Range(0.0f, 1.0f)][SerializeField] private float nearMyOwnShip;
		[Range(0.0f, 1.0f)][SerializeField] private float nearMyShield;
		[Range(0.0f, 1.0f)][SerializeField] private float hatesEnemyShields;
		[Range(0.0f, 1.0f)][SerializeField] private float nearFrontLine;
		[Range(0.0f, 1.0f)][SerializeField] private float nearEnemyTurret;
		[Range(0.0f, 1.0f)][SerializeField] private float nearFriendlyTurret;
		[Range(0.0f, 1.0f)][SerializeField] private float behindFriendlyTurret;

		// How far a weight reaches: a place this far from what it weighs gets half of it.
		private const float WeightDistance = 8f;

		/// <summary>
		/// The free node of the grid where this AI's team most wants the entity: each node it may place on weighted by its nearness to
		/// its own ship and shields, to the front line (the enemy's nearest entity) and to the enemy's and its own turrets, behind its
		/// own turrets, away from the enemy's shields, then by the map's hints; a less skilled AI weighs with more chance.
		/// </summary>
		public bool TryGetPosition(Entity entity, Team myTeam, PlacementLocationRestrictor restrictor, float skill, out Vector2 position) {
			position = Vector2.zero;
			GameGrid grid = Singletons.Get<GameGrid>();
			// The grid is generated for this entity before CanPlace reads its nodes.
			grid.Generate(entity);
			bool inAir = entity.Prefab.GetComponent<TagPlaceableInAir>() != null;
			PlacableLocationSelector selector = entity.Prefab.GetComponent<PlacableLocationSelector>();
			var all = Singletons.Get<EntityManager>().AllEntities.Where(e => e != null && e.Team != null && e.Health != null && e.Health.Alive).ToList();
			// Every living entity with a team must carry an EntityReference, or this lookup
			// throws.
			Func<EntityComponents, string> id = e => e.GetComponent<EntityReference>().Entity.ID;
			var mine = all.Where(e => e.Team.TeamIdentifier == myTeam.TeamIdentifier).ToList();
			var theirs = all.Where(e => e.Team.TeamIdentifier != myTeam.TeamIdentifier).ToList();
			// shipId has no null check, unlike shieldId and lanternId, so it must be assigned.
			var myShip = mine.FirstOrDefault(e => id(e) == shipId.Id);
			var myShields = mine.Where(e => shieldId != null && id(e) == shieldId.Id).ToList();
			var enemyShields = theirs.Where(e => shieldId != null && id(e) == shieldId.Id).ToList();
			// IsTurret counts every entity that is not a ship, shield or lantern.
			var myTurrets = mine.Where(e => IsTurret(id(e))).ToList();
			var enemyTurrets = theirs.Where(e => IsTurret(id(e))).ToList();
			MapHintManager hints = Singletons.TryGet<MapHintManager>();
			EntityTags tags = entity.Prefab.GetComponent<EntityTags>();
			float best = float.MinValue;
			foreach (GameGrid.GridNode node in grid.Nodes) {
				if (!grid.CanPlace(node, inAir, selector, restrictor)) {
					continue;
				}
				Vector2 at = node.Position;
				float weight = 0;
				if (myShip != null) {
					weight += nearMyOwnShip * Near(at, myShip);
				}
				weight += nearMyShield * Nearest(at, myShields);
				// Enemy shields subtract, pushing placements away from them.
				weight -= hatesEnemyShields * Nearest(at, enemyShields);
				// theirs holds every enemy entity, so its nearest one stands for the front line.
				weight += nearFrontLine * Nearest(at, theirs);
				weight += nearEnemyTurret * Nearest(at, enemyTurrets);
				weight += nearFriendlyTurret * Nearest(at, myTurrets);
				// The bonus is flat: it applies when some friendly turret lies farther from the
				// ship along x than this node does.
				if (myShip != null && myTurrets.Any(t => Mathf.Abs(t.transform.position.x - myShip.transform.position.x) > Mathf.Abs(at.x - myShip.transform.position.x))) {
					weight += behindFriendlyTurret;
				}
				if (hints != null && tags != null) {
					weight = hints.GetModifiedWeightForPosition(myTeam.TeamIdentifier, weight, at, tags);
				}
				// Noise is uniform in [0, 1 - skill]: skill 1 adds nothing, while skill 0.25 adds
				// up to 0.75.
				weight += UnityEngine.Random.Range(0f, 1f - Mathf.Clamp01(skill));
				// Strictly greater, so on a tie the node met first keeps the place.
				if (weight > best) {
					best = weight;
					position = at;
				}
			}
			// best stays float.MinValue when no node passed CanPlace; position is then zero and
			// false is returned.
			return best > float.MinValue;
		}

		private bool IsTurret(string id) {
			return id != shipId.Id && (shieldId == null || id != shieldId.Id) && (lanternId == null || id != lanternId.Id);
		}

		/// <summary>
		/// 1 / (1 + d / 8): a distance of 0 gives 1, 8 gives 0.5, and 24 gives 0.25.
		/// </summary>
		private static float Near(Vector2 at, EntityComponents entity) {
			return 1f / (1f + Vector2.Distance(at, entity.transform.position) / WeightDistance);
		}

		/// <summary>
		/// The highest Near is the nearest entity's; an empty list adds 0 rather than failing in
		/// Max.
		/// </summary>
		private static float Nearest(Vector2 at, System.Collections.Generic.List<EntityComponents> entities) {
			return entities.Count == 0 ? 0 : entities.Max(e => Near(at, e));
		}
	}
}

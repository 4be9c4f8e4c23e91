/*
 * Decides whether a prefab may go at a point, according to its `PlaceLocation` rule and this
 * team's territory. A point query on the territory layer finds the territory collider, which is
 * compared with this team's own and enemy objects from `MapData`. Area-of-influence placement
 * instead queries the influence layer for colliders of this team. `MapData` arrives through a
 * dependency in `Start`, after which `OnSetup` fires. `MySide`, `TheirSide` and `CanPlace` rely on
 * it and should wait for that event. Both queries reuse fixed 15-slot buffers instead of
 * allocating.
 */
using System;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement
{
	[InputTag]
	public class PlacementLocationRestrictor : DJBehaviour
	{
		public GameObject MySide
		{
			get
			{
				// Own and enemy sides are looked up by this team's identifier each time they are
				// read.
				return this.mapData.GetPlacementLocations(this.team.Origin.TeamIdentifier).Mine;
			}
		}

		public GameObject TheirSide
		{
			get
			{
				return this.mapData.GetPlacementLocations(this.team.Origin.TeamIdentifier).Theirs;
			}
		}

		private void Start()
		{
			this.Singletons.Depend<MapData>(delegate(MapData m)
			{
				this.mapData = m;
				this.OnSetup.Fire();
			});
		}

		public bool CanPlace(PlacableLocationSelector subject, Vector2 location)
		{
			// Only the first hit is used as the territory, so where territory colliders overlap,
			// the result depends on which one the physics query returns first.
			int hitCount = Physics2D.OverlapPointNonAlloc(location, this.pointResults, this.territoryLayer);
			Collider2D territoryCollider = null;
			if (hitCount > 0)
			{
				territoryCollider = this.pointResults[0];
			}
			switch (subject.Location)
			{
			case PlaceLocation.AreaOfInfluence:
				return this.IsWithinInfluence(location);
			case PlaceLocation.OwnersSide:
				return territoryCollider != null && territoryCollider.gameObject == this.MySide;
			case PlaceLocation.EnemysSide:
				return territoryCollider != null && territoryCollider.gameObject == this.TheirSide;
			case PlaceLocation.AnywhereOnMap:
				return territoryCollider != null && (territoryCollider.gameObject == this.MySide || territoryCollider.gameObject == this.TheirSide);
			case PlaceLocation.Anywhere:
				return true;
			default:
				// An unhandled `PlaceLocation` value throws instead of returning false.
				throw new ArgumentOutOfRangeException();
			}
		}

		private bool IsWithinInfluence(Vector2 location)
		{
			// Hits beyond the 15-slot buffer are not counted.
			int hitCount = Physics2D.OverlapPointNonAlloc(location, this.collisionResults, this.aoeLayer);
			if (hitCount == 0)
			{
				return false;
			}
			bool result = false;
			for (int i = 0; i < hitCount; i++)
			{
				Collider2D collider = this.collisionResults[i];
				Team colliderTeam = collider.GetComponentInParent<Team>();
				if (colliderTeam == null)
				{
					// A missing `Team` makes the check throw, naming the collider's hierarchy
					// path.
					throw new Exception("Unable to find team on AreaOfInfluence: " + collider.gameObject.GetHierarchyPath());
				}
				// One collider from another team rejects the point even if this team's influence
				// also covers it, so contested overlap counts as outside.
				if (colliderTeam.TeamIdentifier != this.team.Origin.TeamIdentifier)
				{
					return false;
				}
				result = true;
			}
			return result;
		}

		public const int NonAllocSize = 15;

		[SerializeField]
		private LayerMask aoeLayer;

		[SerializeField]
		private LayerMask territoryLayer;

		[SerializeField]
		private LayerMask aoeBlockingLayer;

		[SerializeField]
		private float aoeBlockingCastRadius;

		[ComponentRef]
		private TeamProxy team;

		public OneTimeEvent OnSetup = new OneTimeEvent();

		private Collider2D[] pointResults = new Collider2D[NonAllocSize];

		private Collider2D[] collisionResults = new Collider2D[NonAllocSize];

		private MapData mapData;
	}
}

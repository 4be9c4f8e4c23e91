/*
 * Describes where one prefab may be placed (its `PlaceLocation`) and the offset taken from its
 * `BuildingOffset` collider radius. That component is looked up once and cached; the offset is
 * zero when it is absent.
 */
using System;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement
{
	public class PlacableLocationSelector : DJBehaviour
	{
		public Vector2 Offset
		{
			get
			{
				// A separate flag marks the lookup as done, so a missing component is not searched
				// for again on every read.
				if (!this.offsetCached)
				{
					this.offsetCache = base.GetComponent<BuildingOffset>();
					this.offsetCached = true;
				}
				if (this.offsetCache == null)
				{
					return Vector2.zero;
				}
				return this.offsetCache.ColliderRadiusVector;
			}
		}

		public PlaceLocation Location
		{
			get
			{
				return this.location;
			}
		}

		[SerializeField]
		private PlaceLocation location;

		[NonSerialized]
		private BuildingOffset offsetCache;

		[NonSerialized]
		private bool offsetCached;
	}
}

/*
 * Shows the territory overlay for a prefab's placement rule. For `OwnersSide` and `EnemysSide` it
 * enables the `TheirRenderer` from this team's placement locations; other rules show nothing.
 * `HideVisual` turns both renderers off. `MapData` is set by a dependency in `Awake`, and calls
 * made before it resolves reach a null map.
 */
using System;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.Players.Placement.EntityGhostVisuals;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement
{
	[InputTag]
	public class PlacementRestrictorVisualizer : DJBehaviour
	{
		public void VisualizeRestriction(PlacableLocationSelector selector)
		{
			// A null selector only asserts here; execution then reaches `selector.Location`.
			base.Assert(selector != null, "VisualRestriction() was given a null selector");
			switch (selector.Location)
			{
			case PlaceLocation.OwnersSide:
			case PlaceLocation.EnemysSide:
				this.mapData.GetPlacementLocations(this.team.Origin.TeamIdentifier).TheirRenderer.enabled = true;
				return;
			case PlaceLocation.AreaOfInfluence:
			case PlaceLocation.AnywhereOnMap:
			case PlaceLocation.Anywhere:
				return;
			default:
				// An unhandled `PlaceLocation` value throws.
				throw new ArgumentOutOfRangeException();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			this.Singletons.Depend<MapData>(delegate(MapData m)
			{
				this.mapData = m;
			});
		}

		/// <summary>
		/// Both renderers are disabled whichever one was shown, so this is safe to call after any
		/// rule.
		/// </summary>
		public void HideVisual()
		{
			this.mapData.GetPlacementLocations(this.team.Origin.TeamIdentifier).MyRenderer.enabled = false;
			this.mapData.GetPlacementLocations(this.team.Origin.TeamIdentifier).TheirRenderer.enabled = false;
		}

		[ComponentRef]
		private TeamProxy team;

		private MapData mapData;
	}
}

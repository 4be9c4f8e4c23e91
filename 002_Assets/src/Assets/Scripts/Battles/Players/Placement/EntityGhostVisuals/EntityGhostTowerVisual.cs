/*
 * Draws a tower preview under the cursor: Spine head and base visuals, a snap to the nearest
 * placeable grid node, an area-of-influence light and a "can't afford" marker. `OnNewEntity` is
 * subscribed to the ghost while the component is enabled. It caches the cost and radius stats and
 * builds the skeletons for towers. For anything else it clears the cached state and hides the
 * visuals. Each frame, `Update` uses the input state's blocked flag, the grid and the player's
 * currency to decide where the preview sits, whether the light shows and whether the marker shows.
 */
using System;
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement.EntityGhostVisuals
{
	public partial class EntityGhostTowerVisual : DJBehaviour
	{
		private void OnNewEntity(Entity newEntity)
		{
			entity = newEntity;
			// Non-tower entities are treated like no selection, which also stops `Update` because
			// `entity` becomes null.
			if (entity == null || !(newEntity.Definition.Type == EntityTypeDefinition.Tower))
			{
				entity = null;
				entityCost = null;
				towerVisual.SetActive(false);
				cantAffordGameObject.SetActive(false);
				return;
			}
			// Stats are looked up once per selection; `Update` only reads the cached values.
			entityCost = ghost.EntityStats.Get(entity.ID, costStat);
			entityAoiRadius = ghost.EntityStats.Get(entity.ID, aoiRadiusStat);
			Vector2 mousePosition = PlayerInput.PlayerInput.MousePosition;
			base.transform.position = mousePosition;
			VisualSpine[] visualSpines = entity.Prefab.GetComponents<VisualSpine>();
			VisualSpinePlacementOverride[] placementOverrides = entity.Prefab.GetComponents<VisualSpinePlacementOverride>();
			// Head and base are chosen separately by bootstrap id, so a prefab can override one
			// and keep the default for the other.
			IVisualSpine headVisual = GetVisual(placementOverrides, visualSpines, visualHeadID);
			IVisualSpine baseVisual = GetVisual(placementOverrides, visualSpines, visualBaseID);
			SetUpGhostVisual(visualGhostHead, headVisual);
			SetUpGhostVisual(visualGhostBase, baseVisual);
			GroundChecker groundChecker = newEntity.Prefab.GetComponent<GroundChecker>();
			// The ground direction's integer value scales `Vector2.up`, so a value of -1 turns the
			// base to point downward.
			if (groundChecker)
			{
				visualGhostBase.transform.up = Vector2.up * (int)groundChecker.Direction;
			}
		}

		private IVisualSpine GetVisual(VisualSpinePlacementOverride[] overrides, VisualSpine[] visuals, BootstrapId id)
		{
			// A placement override with a matching id wins over a plain `VisualSpine`; null is
			// returned when neither matches, which removes that skeleton.
			VisualSpinePlacementOverride visualSpinePlacementOverride = Enumerable.FirstOrDefault<VisualSpinePlacementOverride>(overrides, (VisualSpinePlacementOverride v) => v.SelfId == id);
			if (visualSpinePlacementOverride != null)
			{
				return visualSpinePlacementOverride;
			}
			return Enumerable.FirstOrDefault<VisualSpine>(visuals, (VisualSpine v) => v.SelfId == id);
		}

		private void SetUpGhostVisual(VisualGhost visualGhost, IVisualSpine visual)
		{
			if (visual == null)
			{
				visualGhost.RemoveSkeleton();
				return;
			}
			// Without `SetSkin` an empty skin name is passed to the ghost.
			string skin = string.Empty;
			if (visual.SetSkin)
			{
				skin = visual.Skin;
			}
			visualGhost.RegisterSkeleton(visual.SkeletonData, visual.DefaultAnimationState, visual.AnimationLoop, skin);
		}

		private void Update()
		{
			if (entity == null || ghost.GameGrid == null)
			{
				return;
			}
			// The tower visual is toggled only when its active state differs, which avoids calling
			// `SetActive` every frame.
			bool placementAllowed = !ghost.InputState.PlacementIsBlocked;
			if (towerVisual.activeSelf != placementAllowed)
			{
				towerVisual.SetActive(placementAllowed);
			}
			Vector2 mousePosition = PlayerInput.PlayerInput.MousePosition;
			bool canAfford = entityCost.Value <= ghost.PlayerCurrency.Currency;
			if (placementAllowed && ghost.GameGrid.GetClosestPlaceableNode(entity.Prefab, mousePosition, out Vector2 newPosition, ghost.Restrictor, 4f))
			{
				base.transform.position = newPosition;
				aoiLight.Radius = entityAoiRadius.Value;
				aoiLight.gameObject.SetActive(true);
				// The light is re-baked only after the snapped position moves more than about 0.32
				// units (squared distance 0.1), not on every frame.
				if (Vector2.SqrMagnitude(newPosition - previousPlot) > 0.1f)
				{
					previousPlot = newPosition;
					aoiLight.Bake();
				}
			}
			else
			{
				// With no placeable node nearby, `canAfford` is forced false, so the marker below
				// also shows whenever placement is allowed but no spot is found.
				canAfford = false;
				aoiLight.gameObject.SetActive(false);
				base.transform.position = mousePosition;
			}
			// The marker shows only while placement is not blocked, even if the player cannot pay.
			cantAffordGameObject.SetActive(placementAllowed && !canAfford);
		}

		private void OnEnable()
		{
			ghost.OnNewEntity += OnNewEntity;
		}

		private void OnDisable()
		{
			ghost.OnNewEntity -= OnNewEntity;
		}

		[SerializeField]
		private GameObject towerVisual;

		[SerializeField]
		private GameObject cantAffordGameObject;

		[SerializeField]
		private FloodFill aoiLight;

		[SerializeField]
		private VisualGhost visualGhostHead;

		[SerializeField]
		private VisualGhost visualGhostBase;

		[SerializeField]
		private Stat costStat;

		[SerializeField]
		private Stat aoiRadiusStat;

		[SerializeField]
		private BootstrapId visualHeadID;

		[SerializeField]
		private BootstrapId visualBaseID;

		[ComponentRef]
		private EntityGhost ghost;

		private Entity entity;

		private StatValue entityCost;

		private StatValue entityAoiRadius;

		private Vector2 previousPlot;
	}
}

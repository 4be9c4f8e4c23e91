/*
 * Places pooled build-dot icons on every grid node where the selected tower can be placed, and
 * fades each dot by its distance from this object. A new ghost selection regenerates the grid for
 * that entity and runs an initial refresh that plays each dot's `Show`. Later refreshes run when
 * this object has moved at least `requiredDifference` or when the grid regenerates. Icons are
 * reused from `activeIcons` by index, and the pool is fetched from `PoolManager` on first use.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.Tags;
using Assets.Scripts.Battles.Grids;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Pooling;
using Assets.Scripts.SpriteAtlasses;
using Assets.Scripts.Utilities;
using RalneVia;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement
{
	public partial class EntityGhostWrenches : DJBehaviour
	{
		/// <summary>
		/// These are the starting values for the serialized distances; the icon list must exist
		/// before the first refresh indexes into it.
		/// </summary>
		public EntityGhostWrenches()
		{
			requiredDifference = 1f;
			highlightRadius = 4f;
			activeIcons = new List<GameObject>();
		}

		private void OnNewEntity(Entity newEntity)
		{
			// Per-frame checks run only while something is selected.
			doUpdate = newEntity != null;
			// Recording the position here means the next movement refresh is measured from where
			// the selection happened.
			lastPosition = base.transform.position;
			entity = newEntity;
			gameGrid.Generate(entity);
			RefreshWrenches(true);
		}

		/// <summary>
		/// The n-th placeable node reuses the n-th existing icon; only indices past the list's end
		/// take a new object from the pool.
		/// </summary>
		private GameObject GetActiveIcon(int index)
		{
			if (index < this.activeIcons.Count)
			{
				return this.activeIcons[index];
			}
			GameObject icon = this.pool.DequeueGameObject();
			this.activeIcons.Add(icon);
			return icon;
		}

		private void RefreshWrenches(bool isInitialRefresh)
		{
			if (this.pool == null)
			{
				this.pool = this.Singletons.Get<PoolManager>().GetPool(this.poolId);
			}
			// With no grid, no entity or a non-tower entity, every dot goes back to the pool and
			// the list is emptied.
			if (this.gameGrid == null || this.entity == null || !(this.entity.Definition.Type == EntityTypeDefinition.Tower))
			{
				this.pool.EnqueueAll();
				this.activeIcons.Clear();
				return;
			}
			// The in-air tag, the location selector and the restrictor are all passed to the
			// grid's per-node check.
			bool isPlaceableInAir = this.entity.Prefab.GetComponent<TagPlaceableInAir>() != null;
			PlacableLocationSelector placement = this.entity.Prefab.GetComponent<PlacableLocationSelector>();
			Sprite visualSprite = this.defaultBuildDot.Sprite;
			BuildDotOverride buildDotOverride = this.entity.Prefab.GetComponent<BuildDotOverride>();
			if (buildDotOverride)
			{
				visualSprite = buildDotOverride.BuildDot.Sprite;
			}
			int activeWrenches = 0;
			foreach (GameGrid.GridNode node in this.gameGrid.Nodes)
			{
				if (this.gameGrid.CanPlace(node, isPlaceableInAir, placement, this.ghost.Restrictor))
				{
					GameObject activeIcon = this.GetActiveIcon(activeWrenches);
					activeWrenches++;
					if (isInitialRefresh)
					{
						activeIcon.GetComponent<BuildDotVisual>().Show();
					}
					activeIcon.transform.position = node.Position;
					SpriteRenderer spriteRenderer = activeIcon.GetComponent<SpriteRenderer>();
					spriteRenderer.sprite = visualSprite;
					Color color = spriteRenderer.color;
					// Alpha falls linearly with distance inside `highlightRadius` and is clamped
					// below at `baseWrenchTransparency`. For example, with radius 4 and base 0.3,
					// distance 1 gives 0.75, distance 3.5 gives 0.125 raised to 0.3, and distance
					// ≤ 0.1 gives 1.
					float distance = Vector3.Distance(node.Position, this.transform.position);
					color.a = this.baseWrenchTransparency;
					if (distance < this.highlightRadius)
					{
						if (distance <= 0.1f)
						{
							color.a = 1f;
						}
						else
						{
							color.a = 1f - distance / this.highlightRadius;
						}
					}
					if (color.a < this.baseWrenchTransparency)
					{
						color.a = this.baseWrenchTransparency;
					}
					spriteRenderer.color = color;
				}
			}
			// If fewer nodes qualified than icons exist, the surplus icons would stay visible. All
			// icons are therefore returned and the pass is rerun on an empty list, which then uses
			// exactly as many icons as it needs, so the recursion stops after one extra pass.
			if (activeWrenches < this.activeIcons.Count)
			{
				this.pool.EnqueueAll();
				this.activeIcons.Clear();
				this.RefreshWrenches(isInitialRefresh);
			}
		}

		private void Update()
		{
			if (!this.doUpdate)
			{
				return;
			}
			Vector3 position = this.transform.position;
			float distance = Vector3.Distance(position, this.lastPosition);
			// With the default `requiredDifference` of 1, moves shorter than one unit leave the
			// dots unchanged.
			if (distance >= this.requiredDifference)
			{
				this.RefreshWrenches(false);
				this.lastPosition = position;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			this.Singletons.Depend<GameGrid>(delegate(GameGrid g)
			{
				this.gameGrid = g;
				// A grid regeneration refreshes positions without replaying the dots' show
				// animation.
				this.gameGrid.OnGridRegenerate += delegate()
				{
					this.RefreshWrenches(false);
				};
			});
		}

		private void OnEnable()
		{
			this.ghost.OnNewEntity += this.OnNewEntity;
		}

		private void OnDisable()
		{
			this.ghost.OnNewEntity -= this.OnNewEntity;
		}

		[SerializeField]
		private PoolId poolId;

		[SerializeField]
		private SpriteAtlasReference defaultBuildDot;

		[ComponentRef]
		private EntityGhost ghost;

		private GameGrid gameGrid;

		private Entity entity;

		[Range(0f, 1f)]
		[SerializeField]
		private float baseWrenchTransparency;

		private bool doUpdate;

		private Vector3 lastPosition;

		[SerializeField]
		private float requiredDifference;

		[SerializeField]
		private float highlightRadius;

		private ObjectPoolQueue pool;

		private List<GameObject> activeIcons;
	}
}

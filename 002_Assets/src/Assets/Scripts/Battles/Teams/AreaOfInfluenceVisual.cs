/*
 * Draws a team-coloured area as a flood fill on a child of the entity's Root. On clients the
 * material follows the resolved ownership. Otherwise it follows the team id: TeamOne counts as
 * Mine and TeamTwo as Theirs. The radius stat sets the fill radius. Terrain changes within reach,
 * and the end of the spawn animation after building, trigger a rebake. While owned locally, the
 * area swaps to a highlight material whenever the placement ghost holds an entity.
 */
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using RalneVia;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Towers;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Teams
{
	public class AreaOfInfluenceVisual : Display
	{
		[SerializeField]
		private Material[] colours;

		[SerializeField]
		private Material highlighted;

		[SerializeField]
		private float aoiSpawnAnimationLength;

		[SerializeField]
		private Stat radiusStat;

		[SerializeField]
		private Renderer render;

		[SerializeField]
		private TeamProxy team;

		[ComponentRef]
		private FloodFill visual;

		private StatValue radius;

		[SingletonRef]
		private EntityGhost ghost;



		private void SetColor(Ownership owner)
		{
			// A lower ownership number yields a higher sorting order, so it draws on top.
			render.sortingOrder = -(int)owner;
			UpdateSharedMaterial(owner);
		}

		protected override void Start()
		{
			base.Start();

			// Links the proxy to the Root's Team before any handler below reads team.Origin.
			team.Origin = Root.GetComponent<Team>();

			if (NetworkClient.active)
			{
				team.Origin.OnOwnershipSet.Event += ownership =>
				{
					SetColor(ownership);
					if (ownership == Ownership.Mine)
					{
						// Only locally owned areas subscribe, which matches the condition
						// OnDestroy uses to unsubscribe.
						ghost.OnNewEntity += Highlight;
						Highlight(ghost.CurrentEntity);
					}
				};
			}
			else
			{
				team.Origin.OnTeamSet += teamId =>
				{
					if (teamId == TeamID.TeamOne)
					{
						SetColor(Ownership.Mine);
					}
					else if (teamId == TeamID.TeamTwo)
					{
						SetColor(Ownership.Theirs);
					}
				};
			}

			Root.GetComponent<StatLoader>().Depend(radiusStat, s =>
			{
				radius = s;
				visual.Radius = radius.Value;
			});
			Singletons.Get<TerrainManager>().OnTerrainChanged += TerrainChanged;

			var timer = Root.GetComponent<BuildTimer>();
			timer.OnBuiltBothOneTime.Event += () => Singletons.Get<TimerUtility>().SetTimer(aoiSpawnAnimationLength,
				AoiSpawnAnimationComplete);

			// An entity that was already built when Start runs gets baked straight away.
			if (timer.FinishedBuilding)
			{
				visual.Bake();
			}
		}

		private void UpdateSharedMaterial(Ownership owner)
		{
			// Indexed by the ownership value, so there has to be one material for each ownership
			// value used.
			render.material = colours[(int)owner];
		}

		private void AoiSpawnAnimationComplete()
		{
			// Unity's null check: the timer can fire after this component has been destroyed.
			if(this == null)
			{
				return;
			}

			visual.Bake();

			GetComponent<MaterialColourAnimator>().enabled = false;

			// Puts back the ownership material, replacing any highlight set earlier.
			UpdateSharedMaterial(team.Origin.OnOwnershipSet.SavedValue);
		}

		private void Highlight(Entity entityData)
		{
			if (entityData == null)
			{
				render.material = colours[1];
			}
			else
			{
				render.material = highlighted;
			}
		}

		/// <summary>
		/// Example: radius 5 and change radius 2 at distance 8 skip the rebake, because 8 is
		/// greater than 7. Before the radius loads, every change rebakes.
		/// </summary>
		private void TerrainChanged(Vector2 position, float changeRadius)
		{
			if (radius != null)
			{
				float dist = Vector2.Distance(transform.position, position);
				if (dist > changeRadius + radius.Value)
				{
					return;
				}
			}

			visual.Bake();
		}

		private void OnDestroy()
		{
			// Unsubscribing is skipped while the app is closing.
			if (!App.Closing)
			{
				TerrainManager terrainManager = Singletons.TryGet<TerrainManager>();
				if (terrainManager)
				{
					terrainManager.OnTerrainChanged -= TerrainChanged;
				}

				if (team.Origin.Mine && ghost)
				{
					ghost.OnNewEntity -= Highlight;
				}
			}
		}
	}
}

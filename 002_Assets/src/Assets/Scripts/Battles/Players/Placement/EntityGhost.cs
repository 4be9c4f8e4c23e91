/*
 * Tracks which entity the local user is about to place and gathers the references that the
 * placement preview components read. When the user's input state changes, `CurrentEntity` becomes
 * the selected entity while in the Placing state and null otherwise. The ghost text is then
 * updated and `OnNewEntity` fires so that subscribed visuals rebuild. The grid, stats, team,
 * restrictor, input state and currency references are filled in by singleton dependency callbacks.
 * Until those callbacks run they are null, so readers have to cope with missing values.
 */
using System;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Grids;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Players.Placement.EntityGhostVisuals;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Pooling;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;

namespace Assets.Scripts.Battles.Players.Placement
{
	public class EntityGhost : DJBehaviour, Singleton
	{
		public event Action<Entity> OnNewEntity;

		public Entity CurrentEntity { get; private set; }

		public GameGrid GameGrid { get; private set; }

		public PlayerCurrency PlayerCurrency { get; private set; }

		public StaticEntityStatLoader EntityStats { get; private set; }

		public Team PlayerTeam { get; private set; }

		public PlacementLocationRestrictor Restrictor { get; private set; }

		public UserInputState InputState { get; private set; }

		/// <summary>
		/// Any state other than Placing clears the selection, so subscribers receive null and hide
		/// their visuals.
		/// </summary>
		private void OnSelectedEntityChanged(UserInputState state)
		{
			if (state.State == PlayerInput.State.Placing)
			{
				CurrentEntity = state.CurrentEntity;
			}
			else
			{
				CurrentEntity = null;
			}
			// The text is updated before the event fires, so listeners see the label already
			// matching `CurrentEntity`.
			ghostText.SetUp(CurrentEntity);
			this.OnNewEntity.Fire(CurrentEntity);
		}

		[ComponentRef]
		private EntityGhostVisuals.EntityGhostText ghostText;

		protected override void Awake()
		{
			base.Awake();
			base.Singletons.Register<EntityGhost>(this);
			base.Singletons.Depend<GameGrid>(delegate(GameGrid g)
			{
				GameGrid = g;
			});
			base.Singletons.Depend<LocalUser>(delegate(LocalUser p)
			{
				InputState = p.GetComponent<UserInputState>();
				// The handler re-reads the whole input state on every change instead of receiving
				// the entity through the event.
				InputState.OnStateChange += delegate
				{
					OnSelectedEntityChanged(InputState);
				};
				// Stats, team and restrictor come from the player object that `PlayerReference`
				// points to, not from the local user object.
				PlayerReference playerReference = p.GetComponent<PlayerReference>();
				UnityEngine.GameObject player = playerReference.Player;
				EntityStats = player.GetComponent<StaticEntityStatLoader>();
				PlayerTeam = player.GetComponent<Team>();
				Restrictor = player.GetComponent<PlacementLocationRestrictor>();
			});
		}

		private void Start()
		{
			// Currency comes from a separate `LocalPlayer` dependency, so `PlayerCurrency` can
			// stay null after the other references are set.
			base.Singletons.Depend<LocalPlayer>(delegate(LocalPlayer lp)
			{
				PlayerCurrency = lp.GetComponent<PlayerCurrency>();
			});
		}

		private void OnDestroy()
		{
			// The singleton is not removed while the app is closing.
			if (!App.Closing)
			{
				base.Singletons.Remove<EntityGhost>();
			}
		}
	}
}

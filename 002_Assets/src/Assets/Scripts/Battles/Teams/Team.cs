/*
 * Keeps a synced team id and derives from it whether the object belongs to the local player.
 * Setting the id fires OnTeamSet. On clients it also resolves Ownership by comparing this object
 * with the LocalPlayer singleton, or with that player's team. The id travels as a SyncVar with
 * dirty bit 1. Initial state is written without the hook, and OnStartClient then replays it. Later
 * updates arrive through TeamHook, which re-enters the TeamIdentifier setter.
 */
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.Players;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Teams
{
	[EntityDataTag]
	public class Team : DJNetworkBehaviour
	{
		private Ownership owner;

		[SyncVar(hook = nameof(TeamHook))]
		private TeamID teamIdentifier;

		public OneTimeEvent<Ownership> OnOwnershipSet = new OneTimeEvent<Ownership>();

		public OneTimeEvent<TeamID> OnTeamSet = new OneTimeEvent<TeamID>();

		public bool Mine => owner == Ownership.Mine;

		public TeamID TeamIdentifier
		{
			get
			{
				return teamIdentifier;
			}
			set
			{
				// Once ownership is resolved, further sets are ignored. On a server without an
				// active client, ownership never fires, so this check never blocks a set there.
				if(OnOwnershipSet.Fired)
				{
					return;
				}

				Assert(value != TeamID.None, "Tried setting TeamIdentifier to TeamID.None");
				NetworkteamIdentifier = value;

				if(NetworkClient.active)
				{
					Singletons.Depend<LocalPlayer>(p =>
					{
						// The local player's own Team is Mine immediately.
						if (p.gameObject == gameObject)
						{
							owner = Ownership.Mine;
							OnOwnershipSet.Fire(owner);
							OnTeamSet.Fire(teamIdentifier);
						}
						else
						{
							var theirTeam = p.GetComponent<Team>();
							// Any other object waits for the local player's team id, then counts
							// as Mine only if the ids match.
							theirTeam.OnTeamSet.Event += t =>
							{
								owner = t == teamIdentifier ? Ownership.Mine : Ownership.Theirs;
								OnOwnershipSet.Fire(owner);
								OnTeamSet.Fire(teamIdentifier);
							};
						}
					});
				}
				else
				{
					OnTeamSet.Fire(teamIdentifier);
				}
			}
		}

		public bool TeamMatches(TeamID id)
		{
			// Matching is refused until an id has been set.
			if(TeamIdentifier == TeamID.None)
			{
				throw new System.Exception("Team ID not set yet!");
			}
			return TeamIdentifier == id;
		}

		public bool TeamMatches(Team team)
		{
			return team.TeamMatches(TeamIdentifier);
		}

		public bool TeamMatches(TeamProxy proxy)
		{
			return proxy.Origin.TeamMatches(this);
		}

		/// <summary>
		/// Initial deserialization stores the id without calling the hook, so this runs it once the
		/// client starts.
		/// </summary>
		public override void OnStartClient()
		{
			if (teamIdentifier != TeamID.None)
			{
				TeamHook(teamIdentifier);
			}
		}

		private void TeamHook(TeamID team)
		{
			TeamIdentifier = team;
		}



		private void UNetVersion()
		{
		}

		public TeamID NetworkteamIdentifier
		{
			get
			{
				return teamIdentifier;
			}
			set
			{
				// On a host, setting the id invokes the hook directly. The guard stops the hook's
				// nested set from invoking it a second time.
				if (NetworkServer.localClientActive && !syncVarHookGuard)
				{
					syncVarHookGuard = true;
					TeamHook(value);
					syncVarHookGuard = false;
				}
				SetSyncVar(value, ref teamIdentifier, 1u);
			}
		}

		override public bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool retVal = false;
			retVal |= base.OnSerialize(writer, forceAll);
			bool wroteSyncVar;
			// A full write sends only the id with no dirty mask, matching the initialState read
			// below.
			if (forceAll)
			{
				writer.Write((int)teamIdentifier);
				return true;
			}
			wroteSyncVar = false;
			if ((syncVarDirtyBits & 1) != 0)
			{
				if (!wroteSyncVar)
				{
					writer.WritePackedUInt32(syncVarDirtyBits);
					wroteSyncVar = true;
				}
				writer.Write((int)teamIdentifier);
			}
			if (!wroteSyncVar)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
			}
			return retVal | wroteSyncVar;
		}

		override public void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
			if (initialState)
			{
				teamIdentifier = (TeamID)reader.ReadInt32();
				return;
			}
			// Delta format: a packed dirty mask, then the id if bit 1 is set. The id is applied
			// through the hook so the events fire.
			int dirtyBits = (int)reader.ReadPackedUInt32();
			if ((dirtyBits & 1) != 0)
			{
				TeamHook((TeamID)reader.ReadInt32());
			}
		}
	}
}

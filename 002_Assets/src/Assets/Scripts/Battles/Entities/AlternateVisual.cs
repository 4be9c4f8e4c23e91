/*
 * Follows the owning team's ownership and records whether this entity belongs to the local player.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.Activating;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities
{
	public class AlternateVisual : DJBehaviour
	{
		[SerializeField]
		private BootstrapId visualID;

		[SerializeField]
		private string alternativeSkin;

		[ComponentRef]
		private Team team;

		[ComponentRef]
		private Bootstrapper bootstrapper;

		private bool friendly = true;

		protected override void Awake()
		{
			base.Awake();

			// Subscribing in Awake means the flag is updated whenever the team announces its
			// owner.
			this.team.OnOwnershipSet += this.OnOwnerSet;
		}
		/// <summary>
		/// Only Ownership.Mine counts as friendly; every other ownership value sets friendly to
		/// false.
		/// </summary>
		private void OnOwnerSet(Ownership owner)
		{
			if (owner == Ownership.Mine)
			{
				this.friendly = true;
			}
			else
			{
				this.friendly = false;
			}
		}
	}
}

/*
 * Switches a tower's Spine animation to a death state while its health is below a threshold and
 * back to the normal state once health rises above it. The server reads the damage-per-second stat
 * and sends it to clients in RpcSetUpClient, which sets the threshold. Update does nothing until
 * that has arrived.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Spine;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
	public class LanternFlicker : DJNetworkBehaviour 
	{
		[ComponentRef]
		private SpineController spineController;
		[SerializeField]
		private float timeLeftForFlicker = 5f;
		[SerializeField]
		private Stat damagePersecondStat;
		[ComponentRef]
		private StatLoader statLoader;
		[ComponentRef]
		private Health health;
		[SerializeField]
		private SpineAnimationState normalState;
		[SerializeField]
		private SpineAnimationState deathState; 
		
		private float damagePerSecond;
		private bool isFlickeringing;
		private bool setup;
		private float lifeLeftWhenShouldFlash;

		private void Update()
		{
			if (!setup)
				return;
			// Health exactly equal to the threshold changes neither state.
			if (!isFlickeringing && health.CurrentHealth < lifeLeftWhenShouldFlash)
			{
				isFlickeringing = true;
				spineController.SetAnimation(deathState);
			}
			else if (isFlickeringing && health.CurrentHealth > lifeLeftWhenShouldFlash)
			{
				isFlickeringing = false;
				spineController.SetAnimation(normalState);
			}
		}


		private void Start()
		{
			if (NetworkClient.active)
				return;

			statLoader.Depend(damagePersecondStat, (value) =>
			{
				damagePerSecond = statLoader.GetValue(damagePersecondStat);
				RpcSetUpClient(damagePerSecond);
			});
		}

		[ClientRpc]
		private void RpcSetUpClient(float dps)
		{
			damagePerSecond = dps;
			// The threshold is the negated product: timeLeftForFlicker 5 with dps 2 gives -10.
			lifeLeftWhenShouldFlash = timeLeftForFlicker * dps * -1;
			setup = true;
		}
	}
}

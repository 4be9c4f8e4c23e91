/*
 * Draws an aimer's firing cone on clients, sized by the angle stat. When the stat resolves,
 * UpdateAngle creates the cone and applies the angle. The aimer's show-arc and aim events then
 * toggle and place it, and OnDestroy removes those subscriptions.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
	public partial class MachineGunAimer : DJBehaviour
	{
		[ComponentRef]
		private StatLoader statLoader;
		[ComponentRef]
		private Aimer aimer;
		[SerializeField]
		private Stat angleStat;

		private StatValue angle;
		[SerializeField]
		private GameObject aimerPrefab;
		private GameObject cone;

		private void Start()
		{
			if(NetworkClient.active)
			{
				statLoader.Depend(angleStat, (angle) => 
				{
					this.angle = angle;
					this.angle.OnChange += UpdateAngle;
					UpdateAngle(this.angle.Value);
					// Comes after UpdateAngle because cone.SetActive binds to the cone instance at
					// this point, and the cone only exists once UpdateAngle has created it.
					aimer.OnShowArc += cone.SetActive;
					aimer.OnUpdateAim += UpdateAim;
				});
			}
		}

		private void UpdateAim()
		{
			Assert(NetworkClient.active);
			cone.transform.position = aimer.Position;
			cone.transform.rotation = ((Vector3)aimer.Position).GetRotationTo(aimer.Position + aimer.Direction);
		}

		private void OnDestroy()
		{
			if (!App.Closing && NetworkClient.active)
			{
				aimer.OnUpdateAim -= UpdateAim;
				angle.OnChange -= UpdateAngle;
				aimer.OnShowArc -= cone.SetActive;
			}
		}

		private void UpdateAngle(float value)
		{
			Assert(NetworkClient.active);
			if(cone == null)
			{
				cone = GameObject.Instantiate(aimerPrefab, transform, false);
			}
			// The mask cuts off more as the angle narrows: 90 degrees gives 1 - 90/360 = 0.75.
			var ratio = 1 - (value / 360);
			cone.SetActive(false);
			cone.GetComponent<SpriteMask>().alphaCutoff = ratio;
		}
	}
}

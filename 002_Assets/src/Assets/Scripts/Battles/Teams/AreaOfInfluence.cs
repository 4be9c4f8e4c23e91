/*
 * Sets up a structure's area-of-influence object and its effects. Bootstrap creates the visual
 * child and registers it under the bootstrap id. Start waits for the radius stat to load. It then
 * disables the area's collider when the structure dies and spawns a lantern blocker once building
 * completes. If a GroundChecker is present, the visual is held inactive for the duration of a
 * fall.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities.Activating;
using UnityEngine;

namespace Assets.Scripts.Battles.Teams
{
	public partial class AreaOfInfluence : DJBehaviour, IBootstrappable
	{
		[SerializeField]
		private Stat radiusStat;

		[SerializeField]
		private BootstrapId aoiId;

		[ComponentRef]
		private Health health;

		[ComponentRef]
		private BuildTimer timer;

		[ComponentRef]
		private StatLoader stats;

		[SerializeField]
		private float lanternBlockerBuffer = 2f;

		[SerializeField]
		private GameObject visualPrefab;

		[SerializeField]
		private GameObject lanternBlockerPrefab;

		private GameObject visual;

		public void Bootstrap(Bootstrapper boot)
		{
			// Start's handlers use this instance, so Bootstrap has to run before the radius stat's
			// callback fires.
			visual = Instantiate(visualPrefab, transform, false);
			visual.name = visualPrefab.name;
			boot.Register(aoiId, visual);
		}

		private void Start()
		{
			stats.Depend(radiusStat, value =>
			{
				// The collider is looked up once, when the radius stat becomes available.
				Collider2D coll = visual.GetComponentInChildren<Collider2D>();
				health.OnDeath.Add(() => coll.enabled = false);

				timer.OnBuiltBothOneTime.Event += () =>
				{
					GameObject lanternBlocker = Instantiate(lanternBlockerPrefab, transform, false);
					// The radius is read when building finishes, not when the stat loads. Example:
					// radius 6 and buffer 2 give a blocker scale of 4 on x and y.
					float _lanternBlockerSize = value.Value - lanternBlockerBuffer;

					lanternBlocker.transform.localScale = new Vector3(_lanternBlockerSize, _lanternBlockerSize, 1f);
				};
			});

			var ground = GetComponent<GroundChecker>();
			if(ground != null)
			{
				ground.OnFallStarted += () =>
				{
					// This object is the requester, so the same key ends the request when the fall
					// is over.
					Activator.Request(this, visual, false);
				};

				ground.OnFallEnded += () =>
				{
					Activator.EndRequest(this, visual);
				};
			}
		}
	}
}

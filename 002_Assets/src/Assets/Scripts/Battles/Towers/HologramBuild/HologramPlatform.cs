/*
 * Drops a build platform onto an entity on the client and paces its Spine drop animation to the
 * entity's build time while driving the entity's HologramScannerSync. Drop parents and orients the
 * platform and subscribes SpineEvent. The start, peak and end animation events then start, flip
 * and end the scan. Update turns the object off two seconds after the end event.
 */
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Stats;


namespace Assets.Scripts.Battles.Towers.HologramBuild
{
	public partial class HologramPlatform : DJBehaviour
	{
		[SerializeField]
		private SkeletonAnimation anim;
	
		[SpineAnimation]
		[SerializeField]
		private string dropAnimation;
	
		[SerializeField]
		private Transform scannerBar;
	
		[SerializeField]
		private Stat buildTimeStat;
	
		[SpineEvent]
		[SerializeField]
		private string startEvent;
		[SerializeField, SpineEvent]
		private string peakEvent;
		[SerializeField, SpineEvent]
		private string endEvent;
		
		//Hologram stuff
		private HologramScannerSync scanner;
		private GameObject target;
		[SerializeField]
		private Vector2 offset;
	
		public HologramPlatform()
		{
			// Default offset above the entity; a value set in the inspector replaces it.
			offset = new Vector2(0, 2.5f);
		}

		public void Drop(GameObject entity)
		{
			if(NetworkClient.active)
			{
				target = entity;
				transform.SetParent(entity.transform);
				var gc = target.GetComponent<GroundChecker>();
				if(gc)
				{
					// The integer value of the ground checker's Direction scales Vector2.up, so
					// the platform's up follows the sign of that value.
					transform.up = (Vector2.up * (int)gc.Direction);
				}

				// Scaling by up.y mirrors the offset when the platform is turned over: an up of
				// (0, -1) places it at (0, -2.5).
				transform.localPosition = offset * transform.up.y;
				anim.state.SetAnimation(0, dropAnimation, false);
				scanner = entity.GetComponent<HologramScannerSync>();
				anim.state.Event += SpineEvent;
			}
		}

		private bool doDisable = false;
		private float disableTime;
		private void Update()
		{
			if(doDisable && Time.time > disableTime)
			{
				gameObject.SetActive(false);
			}
		}

		private void SpineEvent(global::Spine.TrackEntry trackEntry, global::Spine.Event evt)
		{
			if (evt.Data.Name == (startEvent))
			{
				var time = target.GetComponent<BattleData.StatLoader>().GetValue(buildTimeStat);
				var trackTime = trackEntry.TrackTime;
				var buildLossTime = time - trackTime;
				var spineLossTime = 2f - trackTime;
				// Plays the rest of the track up to the two-second mark over the remaining build
				// time: build time 6 at track time 0.5 gives 1.5 / 5.5, about 0.27.
				var spineTimeScale = spineLossTime/buildLossTime;
				anim.timeScale = spineTimeScale;
				scanner.StartScanner(scannerBar);
				return;
			}
			else if(evt.Data.Name == peakEvent)
			{
				scanner.FlipScan();
				return;
			}
			else if(evt.Data.Name == endEvent)
			{
				anim.timeScale = 1;
				scanner.EndScan();
				doDisable = true;
				// Update checks this time each frame and deactivates the object once it has
				// passed.
				disableTime = Time.time + 2;
				return;
			}
			// Any other event name is an error, reported with that name.
			throw new System.NotImplementedException(evt.Data.Name);
		}
		
		
	}
}

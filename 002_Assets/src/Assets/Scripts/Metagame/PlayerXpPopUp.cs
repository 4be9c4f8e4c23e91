/*
 * Turns XP rewards into particles, plus an optional number pop-up, that fly from the upgraded
 * entry's card, or a fixed point, to a target. Awake registers the singleton, gets the
 * PopupManager through Singletons.Depend, subscribes to XP rewards and records each entry passed
 * to the upgrade window. Each reward waits until no popup is visible and then spawns pooled
 * objects. A reward uses the entry stored by OnShowUpgrade, so an upgrade window must be shown
 * before a reward arrives. OnDestroy removes the XP subscription by its stored handle.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using HeliumMetagame.Systems;
using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Metagame.Experience;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using UnityEngine.UI;
using Assets.Scripts.UI.Popup;

namespace Assets.Scripts.Metagame
{
	public class PlayerXpPopUp : DJBehaviour, Singleton
	{
		//Target Related
		[Header("Target Related")]
		[SerializeField, Space] Transform targetLocation = null;
		[Header("Object pools")]
		[SerializeField, Space] ObjectPoolQueue particlePool = null;
		[SerializeField] ObjectPoolQueue numberPool = null;
		[SerializeField] bool showNumbers = false;
		//Misc

		[Header("Misc")]
		[SerializeField, Space] int maxToSpawn = 5; //Maximum amount of particles
		[SerializeField] bool spawnAtCardPosition = true;
		[HideInInspector] public Vector3 ConstantPosition = Vector3.zero;
		
		
		private EntitySelection entitySelection;
		private PopupManager popUpManager;

		/// <summary>
		/// Handle returned by OnXpRewarded.Add; OnDestroy needs it to unsubscribe. The id local in
		/// AwardXp is a separate particle counter.
		/// </summary>
		int id;
		
		/// <summary>
		/// Last entry shown by the upgrade window, read when a reward arrives.
		/// </summary>
		private EntitySelectionEntry entryInUse;

		[SingletonRef]
		private PlayerXpDisplay xpBarDisplay = null;

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register<PlayerXpPopUp>(this);

			Singletons.Depend<PopupManager>(p => popUpManager = p);

			// The handle is kept so that this exact listener can be removed later.
			id = XpRewardSystem.Instance.OnXpRewarded.Add(OnEntityUpgrade, this);

			SpawnUpgradeWindow.OnShowUpgrade += OnShowUpgrade;
		}

		private void OnShowUpgrade(EntitySelectionEntry entry)
		{
			entryInUse = entry;
		}

		private void OnEntityUpgrade(string id, int deltaXp)
		{
			// The card position is read when the reward arrives, not after the popup wait.
			StartCoroutine(DelayedShow(deltaXp, entryInUse.transform.position));
		}

		private IEnumerator DelayedShow(int xp, Vector2 loc)
		{
			// Polled each frame until no popup is visible, so particles never play under a popup.
			yield return new WaitUntil(() => !popUpManager.IsPopupVisible());

			AwardXp(xp, loc);
		}

		public void AwardXp(int xp, Vector2 source)
		{
			// Guards the division below, where particles would be 0.
			if (xp == 0)
			{
				return;
			}

			Vector3 spawnOrigin = Vector3.zero;
			if (spawnAtCardPosition)
			{
				// Vector2 widens to Vector3 with z set to 0.
				spawnOrigin = source;
			}
			else
			{
				spawnOrigin = ConstantPosition;
			}

			if(showNumbers)
			{
				GameObject obj = numberPool.DequeueGameObject();
				obj.transform.position = spawnOrigin;

				ExperienceNumericPopUp pop = obj.GetComponent<ExperienceNumericPopUp>();
				pop.SetXp(xp);
			}

			// XP is split across at most maxToSpawn particles. With maxToSpawn 5 and xp 12 there
			// are 5 particles worth 2 each, and the remainder of 2 adds a sixth. With xp 3 there
			// are 3 particles worth 1 and no remainder. With xp -4, particles is -4 and worth is
			// 1, the loop does not run and the remainder is 0, so nothing spawns.
			int particles = xp >= maxToSpawn ? maxToSpawn : xp;
			int singleUnitWorth = xp / particles;
			int remainder = xp - particles * singleUnitWorth;

			// Particle ids run from 0 to particles-1, and the remainder particle takes the next
			// id.
			int id = 0;
			for (int i = 0; i < particles; i++)
			{
				SpawnParticle(spawnOrigin, id++, singleUnitWorth);
			}

			if (remainder > 0)
				SpawnParticle(spawnOrigin, id, remainder);
		}

		private void SpawnParticle(Vector2 source, int id, int worth)
		{
			GameObject obj = particlePool.DequeueGameObject();
			obj.transform.position = source;

			AnimatedExperience exp = obj.GetComponent<AnimatedExperience>();
			// The pool is passed in so the particle can return itself when its animation ends.
			exp.SetUp(targetLocation.position, particlePool, id, worth);
		}

		private void OnDestroy()
		{
			XpRewardSystem.Instance.OnXpRewarded.Remove(id);

			// Skips singleton removal while the app is shutting down.
			if (!Assets.Scripts.Battles.App.Closing)
			{
				Singletons.Remove<PlayerXpPopUp>();
			}
		}
	}
}

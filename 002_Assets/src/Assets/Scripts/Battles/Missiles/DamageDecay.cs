/*
 * Adds damage modifiers to a missile on a timetable. On each local physics step, dt is added to
 * the elapsed time. When that time reaches the next entry's delay, the stat named by that entry is
 * read and its value is added to DamageReaction.DamageModifiers, and the index moves on. Start
 * resets the index and the clock; the step handler is subscribed in OnEnable and removed in
 * OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using RalneVia;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Towers.Missiles;

namespace Assets.Scripts.Battles.Missiles
{
    public class DamageDecay : MissileComponent
	{
		[Serializable]
		public struct TimedModifier
		{
			public float delay;
			public Stat modifierValue;
		}

		[ComponentRef]
		private StatLoader stats;
		[ComponentRef]
		private DamageReaction damageReaction;

		private float totalTime = 0;
		private int currentModifier = 0;
		[SerializeField]
		private TimedModifier[] decay;

		private void OnStep(float dt)
		{
			if (currentModifier < decay.Length)
			{
				totalTime += dt;
				// Delays count from the start, and at most one entry fires per step; with delays 1
				// and 2 and dt 1.5, the first step (total 1.5) applies entry 0 and the second
				// (total 3) applies entry 1.
				if (totalTime >= decay[currentModifier].delay)
				{
					float buffValue = stats.Get(decay[currentModifier].modifierValue, false).Value;
					// Modifiers add up, since earlier ones are never removed.
					damageReaction.DamageModifiers.Add(buffValue);
					currentModifier += 1;
				}
			}
		}

		public override void Start()
		{
			currentModifier = 0;
			totalTime = 0;
		}

		private void OnEnable()
		{
			GetComponent<LocalPhysicsStep>().OnPhysicsStep += OnStep;
		}

		private void OnDisable()
		{
			GetComponent<LocalPhysicsStep>().OnPhysicsStep -= OnStep;
		}
	}
}

/*
 * Pulls the object along its gravity vector by subtracting Force times the step time from
 * Movement's direction on every movement step. Force comes from the gravity stat at Start and
 * points up, so subtracting it moves the object downward for a positive stat. Enabling also hooks
 * death to disable the component and fires OnEnabled, which FallDamage listens to.
 */
using System;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    [MotionTag]
    public class Gravity : DJBehaviour
    {
        [SerializeField]
        private Stat gravityStat;

        [ComponentRef]
        private Movement movement;

        [ComponentRef]
        private StatLoader stats;

        public Vector2 Force { get; private set; }

        public event Action OnEnabled;

        private void ApplyGravity(float dt)
        {
            // Example: a stat of 10 with dt 0.02 lowers MoveDirection.y by 0.2 each step.
            movement.MoveDirection -= Force * dt;
        }

        private void Start()
        {
            Force = Vector2.up * stats.Get(gravityStat).Value;
        }

        private void OnEnable()
        {
            GetComponent<Movement>().OnMovementStep += ApplyGravity;

            HealthProxy healthProxy = GetComponent<HealthProxy>();

            if (healthProxy)
            {
                healthProxy.Origin.OnDeathEvt += () => enabled = false;
            }

            OnEnabled.Fire();
        }

        private void OnDisable()
        {
            if (App.Closing)
            {
                return;
            }

            GetComponent<Movement>().OnMovementStep -= ApplyGravity;
        }
    }

}

/*
 * Serializable pairing of a stat with a float amount, exposed through read-only properties and set
 * through serialized fields.
 */
namespace Assets.Scripts.Battles.BuffZones
{
    using System;
    using Assets.Scripts.Battles.Stats;
    using UnityEngine;

    [Serializable]
    public class ZoneBuff
    {
        [SerializeField]
        private Stat stat;

        [SerializeField]
        private float change;

        public Stat Stat
        {
            get { return this.stat; }
        }

        public float Change
        {
            get { return this.change; }
        }
    }
}

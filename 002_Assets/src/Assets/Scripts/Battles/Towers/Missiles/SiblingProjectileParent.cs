/*
 * Creates one hit list per parent and hands that same list to the SiblingProjectile of every
 * object its spawn reactions create, so all of them share it.
 */
using System.Collections.Generic;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    public partial class SiblingProjectileParent : DJBehaviour
    {
        [SerializeField]
        private SpawnReaction[] spawnReactions;
        private List<GameObject> hits;

        protected override void Awake()
        {
            base.Awake();
            hits = new List<GameObject>();
            foreach (var reaction in spawnReactions)
            {
                reaction.OnSpawn += (go) => { go.GetComponent<SiblingProjectile>().Hits = hits; };
            }
        }
    }
}

/*
 * Spawns one unrotated copy of the assigned effect prefab at this object's position when the
 * component wakes.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Spells
{
    public partial class SpawnEffect : DJBehaviour
    {
        [SerializeField]
        private GameObject effectToSpawn;

        //Methods
        //Unity Methods
        protected override void Awake()
        {
            Instantiate(effectToSpawn, transform.position, Quaternion.identity);
        }
    }
}

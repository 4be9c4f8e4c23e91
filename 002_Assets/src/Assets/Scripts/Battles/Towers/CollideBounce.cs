/*
 * Holds an inspector-set bounce factor, 1 by default, exposed read-only through Bounciness.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    public class CollideBounce : DJBehaviour
    {
        [SerializeField]
        private float bounciness = 1;

        public float Bounciness
        {
            get
            {
                return bounciness;
            }
        }
    }
}

/*
 * Gives a building's collider radius, taken from a GroundChecker on the same object when one
 * exists, otherwise from a serialized default.
 */
using System;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Towers
{
    [ObjectBuildingTag]
    public partial class BuildingOffset : DJBehaviour
    {
        /// <summary>
        /// Looked up lazily and not serialized; Unity's null check also treats a destroyed
        /// component as missing, so Init retries the lookup then.
        /// </summary>
        [NonSerialized]
        private GroundChecker groundChecker;
        [SerializeField]
        private Vector2 defaultNonGroundCheckerColliderRadius;

        public BuildingOffset()
        {
            // Default of (0, 1.2), so ColliderRadius returns 1.2 without a GroundChecker; a value
            // serialized in the inspector replaces it on load.
            defaultNonGroundCheckerColliderRadius = new Vector2(0, 1.2f);
        }
        private void Init()
        {
            if (!groundChecker)
            {
                groundChecker = GetComponent<GroundChecker>();
            }
        }

        public Vector2 ColliderRadiusVector
        {
            get
            {
                Init();

                if (!groundChecker)
                {
                    return defaultNonGroundCheckerColliderRadius;
                }
                return groundChecker.ColliderRadiusVector;
            }
        }

        public float ColliderRadius
        {
            get
            {
                Init();

                if (!groundChecker)
                {
                    return defaultNonGroundCheckerColliderRadius.y;
                }
                return groundChecker.ColliderRadius;
            }
        }
    }
}

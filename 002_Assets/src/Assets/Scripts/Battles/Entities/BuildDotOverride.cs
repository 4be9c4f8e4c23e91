/*
 * Holds a sprite atlas reference set in the inspector and exposes it read-only as BuildDot.
 */
using Assets.Scripts.SpriteAtlasses;
using RalneVia;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities
{
    public class BuildDotOverride : DJBehaviour
    {
        [SerializeField]
        private SpriteAtlasReference buildDot;

        public SpriteAtlasReference BuildDot => buildDot;
    }
}

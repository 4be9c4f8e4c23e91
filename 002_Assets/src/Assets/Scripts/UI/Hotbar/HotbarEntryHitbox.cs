/*
 * Exposes the HotbarEntry this hitbox belongs to through the read-only Root property, whose value
 * is assigned in the inspector.
 */
using Assets.Scripts.Battles.Players;
using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Hotbar
{
    public class HotbarEntryHitbox : DJBehaviour
    {
        [SerializeField]
        private HotbarEntry root;

        public HotbarEntry Root
        {
            get { return root; }
        }
    }
}

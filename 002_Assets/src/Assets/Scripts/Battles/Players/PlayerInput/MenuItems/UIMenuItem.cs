/*
 * Abstract base for player menu items. It exposes the serialized button events and root object,
 * and leaves each subclass to decide in Select whether it applies to a target, and to implement
 * DeSelect and Activate.
 */
using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.PlayerInput.MenuItems
{
    public abstract partial class UserMenuItem : DJNetworkBehaviour {
        [SerializeField] private PointerEvents button;
        [SerializeField] private GameObject root;

        public PointerEvents Button {
            get { return button; }
        }

        public GameObject Root {
            get { return root; }
        }

        public abstract bool Select(GameObject target);

        public abstract void DeSelect(GameObject target);

        public abstract void Activate(GameObject target);
    }
}

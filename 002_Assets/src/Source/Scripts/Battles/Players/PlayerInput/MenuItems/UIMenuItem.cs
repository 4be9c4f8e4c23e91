using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.PlayerInput.MenuItems
{
    public abstract partial class UserMenuItem : DJNetworkBehaviour {
        [SerializeField] private PointerEvents button;

        public PointerEvents Button {
            get { return button; }
        }

        public GameObject Root {
            get { return root; }
        }
    }
}

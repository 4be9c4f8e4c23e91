using Assets.External.Spine;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.PlayerInput.MenuItems;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    public class CancelButton : DJBehaviour, IPointerClickHandler
    {
        public GameObject Entity { get; set; }

        // The owner's tap while the entity builds: the entity is salvaged for its refund, as the tower menu's salvage does
        public void OnPointerClick(PointerEventData eventData)
        {
            // Nothing happens without a target entity or outside a client.
            if (Entity != null && NetworkClient.active)
            {
                Singletons.Get<LocalUser>().GetComponent<SalvageMenuItem>().Activate(Entity);
            }
        }
    }
}
